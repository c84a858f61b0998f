/*
 * Creates a member and a card from a third-party identity and returns the new card as read back
 * from the database. The posted fields in contactInfo.PostData are read and validated, and a
 * duplicate phone number is rejected. It then loads an approved card-issue rule and takes
 * pre-allocated IDs and numbers from GetWxCardSeqHelper. It picks a distribution or regular card
 * type and writes the guest, card, localized-name and issue rows in one transactional batch. The
 * new card is then queried through the shared WXSelectSQL/WXLastSQL text. Each stage's elapsed
 * time is gathered in logS and logged together with the total time at the end.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.VerificationHelper;
using IxbeNo.Core.SCM;
using IxbeNo.DE.App.Core.CRM;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.CRM.App.Core;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.LanviTro;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.ExchangeData;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Policy;
using System.Transactions;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 会员服务接口
    /// </summary>
    public partial class MembershipService : IMembershipService
    {
        /// <summary>
        /// 添加第三方卡信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo AddThirdPartyCard(Context ctx, ContactInfo contactInfo, bool isClearPhone = false)
        {
            // callStart times the whole call for the final log, while start is reset before each
            // stage; logS collects "stage:seconds-" segments, for example
            // "checkFmobile:0.02-getrule:0.01-".
            DateTime callStart = DateTime.Now;
            DateTime start = callStart;
            string logS = string.Empty;

            // Starts as a failure with an empty ReturnValue and is only filled at the end; every
            // earlier failure leaves by throwing CustomerException instead of returning this
            // object.
            ResponseInfo response = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            string sMobile = string.Empty;
            string sThirdPartyType = string.Empty;
            string sThirdPartyId = string.Empty;
            string sThirdPartyNo = string.Empty;
            string sName = string.Empty;
            // Defaults to today; a posted birthday equal to DateTime.MinValue is also replaced by
            // today further down.
            DateTime Birthday = DateTime.Now.Date;   
            string FGenderId = string.Empty;
            string fAppID = string.Empty;
            string fAppName = string.Empty;          

            string fCreateOrgId = string.Empty;
            int FReferees = 0;//开卡推荐人
            // The callback copies posted values into the locals above; type and ID are coalesced
            // to empty so the validation below can test Length without a null check.
            contactInfo.PostData.HandleToken(filter =>
            {
                sMobile = filter.GetValue<string>("FMobile");

                sName = filter.GetValue<string>("FGuestName");

                sThirdPartyType = filter.GetValue<string>("FThirdPartyType") ?? string.Empty;
                sThirdPartyId = filter.GetValue<string>("FThirdPartyId") ?? string.Empty;
                sThirdPartyNo = filter.GetValue<string>("FThirdPartyNo");
                Birthday = filter.GetValue<DateTime>("FBirthday");
                FGenderId = filter.GetValue<string>("FGenderId");

                fAppID = filter.Value<string>("FAppID") ?? string.Empty;
                fAppName = filter.Value<string>("FAppName") ?? string.Empty;
                fCreateOrgId = filter.Value<string>("FCreateOrgId") ?? string.Empty;
                FReferees = filter.Value<int>("FReferees");
            });

            // Mobile, third-party ID and type are required, and the type must be exactly one
            // character: "W" passes, "WX" or "" throws ERROR_INVALIDPARAMS.
            if (string.IsNullOrEmpty(sMobile)
                || string.IsNullOrEmpty(sThirdPartyId)
                || string.IsNullOrEmpty(sThirdPartyType)
                || sThirdPartyType.Length != 1
                )
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }
            GuestGender FGender = new GuestGender();
            // Null, empty or "0" maps to Unknown and any other value maps to GuestGender.Gender.
            // The ID stored is then derived only from the enum, so "1" and "2" end up as the same
            // stored value.
            FGender = string.IsNullOrEmpty(FGenderId) ? GuestGender.Unknown : FGenderId == "0" ? GuestGender.Unknown : GuestGender.Gender;
            FGenderId = CardCommon.GetGenderId(FGender);

            // Keeps an explicit birthday and substitutes the current date only for
            // DateTime.MinValue.
            Birthday = Birthday == DateTime.MinValue ? DateTime.Now.Date : Birthday;

            //3. 判断手机号码是否存在
            if (CRMCommonHelper.IsExistPhoneNumber(ctx, sMobile, ""))
            {
                throw new CustomerException(MessageHelper.ERROR_PHONEDUPLICATE, "");
            }
            logS += string.Format("checkFmobile:{0}-", (DateTime.Now - start).TotalSeconds.ToString("F"));

            start = DateTime.Now;
            //4. 获取开卡规则
            string fIssueRule = string.Format("/*dialect*/select top 1 * from T_CRM_BATCHCREATERULE where FCREATEORGID=1 and FCARDTYPEID='{0}' and FDOCUMENTSTATUS='C' ", "577e7f58-0c9e-41ae-a3af-1849abd92be6");

            DynamicObject dyRule = DBUtils.ExecuteDynamicObject(ctx, fIssueRule, null, null, CommandType.Text).FirstOrDefault();
            // A missing rule stops the call before any sequence values are taken.
            if (dyRule == null)
            {
                throw new CustomerException(MessageHelper.ERROR_NOCREATEWXCARDRULE, "");
            }

            logS += string.Format("getrule:{0}-", (DateTime.Now - start).TotalSeconds.ToString("F"));

            start = DateTime.Now;
            //微信临时序列
            WechatCardSeqEntity sequenceEntity = new WechatCardSeqEntity();
            // The sequence entity supplies every key the SQL needs: guest FID and locale-row ID,
            // guest number, card FID and locale-row ID, and card number. The batch therefore
            // generates no IDs itself.
            sequenceEntity = GetWxCardSeqHelper.GetSeqEntity(ctx);
            logS += string.Format("getsequece:{0}-", (DateTime.Now - start).TotalSeconds.ToString("F"));

            start = DateTime.Now;

            // A posted FCreateOrgId wins; otherwise the rule's organization becomes both create
            // and use org for the guest and the card.
            if (string.IsNullOrEmpty(fCreateOrgId))
            {//如果没有开卡组织，则以规则为准
                fCreateOrgId = dyRule["FCREATEORGID"].ToString();
            }
            #region 判断是否生成分销会员
            // A distribution card type is used only when the commission setting has FStatue 1 and
            // a referrer above zero. For example, FStatue=1 with FReferees=0 still uses the rule's
            // FCARDTYPEID.
            CommissionEntity entity = CRMParameter.GetFxSet(ctx);
            string fCardType = string.Empty;
            if (entity.FStatue == 1 && FReferees > 0)
            {
                //分销会员卡
                fCardType = entity.FCardtype;
            }
            else
            {
                //正常会员卡
                fCardType = dyRule["FCARDTYPEID"].ToString();
            }
            #endregion

            // Guest parameters: the mobile is stored encrypted via CRMPhoneEncrypt, and the org ID
            // string is bound to Int32 parameters for both create and use org.
            List<SqlParam> ParameterGuest = new List<SqlParam>
                    {
                        new SqlParam("@GUESTID", KDDbType.Int32, sequenceEntity.GuestFId),
                        new SqlParam("@GLSeq", KDDbType.Int32, sequenceEntity.Guest_LFId),
                        new SqlParam("@FGuestNo", KDDbType.String, sequenceEntity.GuestNo), //客户编码
                        new SqlParam("@FCREATEORGID_G", KDDbType.Int32, fCreateOrgId),
                        new SqlParam("@FUSEORGID_G", KDDbType.Int32, fCreateOrgId),
                        new SqlParam("@FMOBILE", KDDbType.String, CRMPhoneEncrypt.Encrypt(sMobile.ToString(), true)),
                        new SqlParam("@FNAME", KDDbType.String, sName), //客户姓名
                        new SqlParam("@FCREATORID_G", KDDbType.Int32, (int)ctx.UserId),
                        new SqlParam("@FBIRTHDAY", KDDbType.DateTime, Birthday), //生日
                        new SqlParam("@FGENDERID", KDDbType.String, FGenderId), //性别
                        new SqlParam("@FREFEREES", KDDbType.Int32, FReferees),//客户的推荐人
                    };
            // Card parameters come mostly straight from the rule row. The password is stored as
            // the MD5 hash of the rule's trimmed password, the activation date is today, and the
            // card number is the sequence's GuestCardNo.
            List<SqlParam> ParameterGuestCard = new List<SqlParam>
                    {
                        new SqlParam("@GUESTCARDID", KDDbType.Int32, sequenceEntity.GuestCardFId),
                        new SqlParam("@CC_L_Seq", KDDbType.Int32, sequenceEntity.GuestCard_LFId),
                        new SqlParam("@FGuestCardNo", KDDbType.String, sequenceEntity.GuestCardNo), //卡号
                        new SqlParam("@FCREATEORGID", KDDbType.Int64, fCreateOrgId), //开卡组织
                        new SqlParam("@FPrefix", KDDbType.String, dyRule["FPREFIX"]),//卡号前缀
                        new SqlParam("@FValueLen", KDDbType.Int32, dyRule["FVALUELEN"].ToString().Trim()),
                        new SqlParam("@FStart", KDDbType.Int32, dyRule["FSTART"]),
                        new SqlParam("@FAppendix", KDDbType.String, dyRule["FAPPENDIX"].ToString().Trim()),//卡号后缀                       
                        new SqlParam("@FPASSWORD", KDDbType.String, CRMCommonHelper.GetMD5Hash(Convert.ToString(dyRule["FPASSWORD"]).Trim())),//卡密码
                        new SqlParam("@FCARDTYPEID", KDDbType.String, fCardType),//卡类型 
                        new SqlParam("@FPUBLISHER", KDDbType.String, dyRule["FPUBLISHER"]),//发卡人
                        new SqlParam("@FACTIVEDATE", KDDbType.DateTime, DateTime.Now.Date),//启用日期
                        new SqlParam("@FSTARTTIME", KDDbType.DateTime, dyRule["FSTARTTIME"]),//有效起始日期
                        new SqlParam("@FENDTIME", KDDbType.DateTime, dyRule["FENDTIME"]),//有效截止日期
                        new SqlParam("@FEXCHANGETYPEID", KDDbType.Int64, dyRule["FEXCHANGETYPEID"]),//积分结算币别
                        new SqlParam("@FSETTLECURRID", KDDbType.Int64, dyRule["FSETTLECURRID"]),//储值结算币别
                        new SqlParam("@FPLEDGEAMOUNT", KDDbType.Decimal, dyRule["FPLEDGEAMOUNT"]),//按金
                        new SqlParam("@FPOUNDAGEAMOUNT", KDDbType.Decimal, dyRule["FPOUNDAGEAMOUNT"]),//手续费
                        new SqlParam("@FANNUITYAMOUNT", KDDbType.Decimal, dyRule["FANNUITYAMOUNT"]),//年费
                        new SqlParam("@FONEBILLAMOUNT", KDDbType.Decimal, dyRule["FONEBILLAMOUNT"]),//单笔消费限额
                        new SqlParam("@FDAYAMOUNT", KDDbType.Decimal, dyRule["FDAYAMOUNT"]),//日累计消费限额
                        new SqlParam("@FLIMITTOTALAMOUNT", KDDbType.Decimal, dyRule["FLIMITTOTALAMOUNT"]),//总累计消费限额
                        new SqlParam("@FCREDITAMOUNT", KDDbType.Decimal, dyRule["FCREDITAMOUNT"]),//信用额度
                        new SqlParam("@FReceiveAmt", KDDbType.Decimal,dyRule["FRECEIVEAMT"]),
                        new SqlParam("@FPreAmt", KDDbType.Decimal,dyRule["FPREAMT"]),
                        new SqlParam("@FPreScore", KDDbType.Decimal,dyRule["FPRESCORE"]),
                         new SqlParam("@FCREATORID", KDDbType.Int64,dyRule["FCREATORID"]),
                        new SqlParam("@FTHIRDPARTYID", KDDbType.String, sThirdPartyId),
                        new SqlParam("@FTHIRDPARTYTYPE", KDDbType.String, sThirdPartyType),
                        new SqlParam("@FTHIRDPARTYNO", KDDbType.String, sThirdPartyNo),
                        new SqlParam("@FAPPID", KDDbType.String, fAppID),
                        new SqlParam("@FAPPNAME", KDDbType.String, fAppName),

                    };

            // Both lists are merged because one batch statement uses them all, so names must be
            // unique across them; the guest-side org and creator parameters carry a _G suffix to
            // avoid clashing with the card's.
            List<SqlParam> ParameterAll = new List<SqlParam>();
            ParameterAll.AddRange(ParameterGuest);
            ParameterAll.AddRange(ParameterGuestCard);

            #region 

            // The guest row uses its FID as FMASTERID and is marked as a member with status 'C'
            // and forbid status 'A'. Name rows use locale 2052. On the card, all four balance
            // columns start from @FPreAmt and all three score columns from @FPreScore. The
            // third-party ID is also written to FThirdPartyIdUnique, and FCardSource is '2'. The
            // issue insert adds one row per row in T_ORG_ORGANIZATIONS.
            string sql = @"/*dialect*/
INSERT INTO  T_CRM_GUEST 
   ( FID 
   , FMASTERID 
   , FCREATEORGID 
   , FUSEORGID 
   , FNUMBER 
   , FMOBILE 
   , FISMEMBER 
   , FISAGREEMENTCUST 
   , FLEVELID 
   , FGUESTGROUP 
   , FCREATORID 
   , FCREATEDATE 
   , FDOCUMENTSTATUS 
   , FFORBIDSTATUS
   , FBIRTHDAY
   , FGENDERID
   , FREFEREES
)values(
	@GUESTID,
	@GUESTID,
	@FCREATEORGID_G,
	@FUSEORGID_G,
	--(select ISNULL('WXC'+REPLACE(str(MAX(CAST(SUBSTRING(FNUMBER, 4, 7) as int))+1, 7), space(1), 0), 'WXC0000001') from T_CRM_GUEST where FNUMBER like 'WXC%'),
	@FGuestNo,
	@FMOBILE,
	'1',
	'0',
	'aa5c8bc7-7e68-4dff-8296-1b3fe569c1fe',
	0,
	@FCREATORID_G,
	GETDATE(),
	'C',
	'A',
	@FBIRTHDAY,
	@FGENDERID,
    @FREFEREES
);

insert into T_CRM_GUEST_L(FPKID, FID, FLOCALEID, FNAME)
values(	@GLSeq,	@GUESTID,	2052,	@FNAME);

--declare @GUESTCARDNUMBER varchar(32);
--if ISNULL((select max(cast(SUBSTRING(FNUMBER, LEN(@FPrefix)+1, @FValueLen) as int))+1 from T_CRM_GUESTCARD where FNUMBER like ISNULL(@FPrefix,'')+'%'+ISNULL(@FAppendix,'')), 0) > @FStart 
--	select @GUESTCARDNUMBER = ISNULL(@FPrefix,'')+ REPLACE(str(max(cast(SUBSTRING(FNUMBER, LEN(@FPrefix)+1, @FValueLen) as int))+1, @FValueLen),space(1), 0) + ISNULL(@FAppendix,'')
--	from T_CRM_GUESTCARD where FNUMBER like @FPrefix+'%'+@FAppendix;
--else 
--	select @GUESTCARDNUMBER = ISNULL(@FPrefix,'')+REPLACE(str(@FStart, @FValueLen), space(1), 0)+ISNULL(@FAppendix,'');

INSERT INTO [T_CRM_GUESTCARD]
	   ([FID],[FMASTERID]
	   ,[FCREATEORGID],[FUSEORGID]
	   ,[FGUESTID]	 
	   ,[FNUMBER]
	   ,[FPASSWORD]
	   ,[FCARDTYPEID]
	   ,[FPUBLISHER]
	   ,[FACTIVEDATE]
	   ,[FSTARTTIME]
	   ,[FENDTIME]
	   ,[FEXCHANGETYPEID]
	   ,[FSETTLECURRID]
	   ,[FPLEDGEAMOUNT]
	   ,[FPOUNDAGEAMOUNT]
	   ,[FANNUITYAMOUNT]
	   ,[FONEBILLAMOUNT]
	   ,[FDAYAMOUNT]
	   ,[FLIMITTOTALAMOUNT]
	   ,[FCREDITAMOUNT]
	   ,[FCURRENTBALANCE]
	   ,[FPRINCIPALBALANCE]
	   ,[FACCUMULATIVEPREPAY]
	   ,[FACCUMULATIVEPRINCIPALAMOUNT]
	   ,[FTOTALSCORE]
	   ,[FACCUMULATIVETOTALSCORE]
	   ,[FUSABLETOTALSCORE]
	   ,[FCREATORID]
	   ,[FCREATEDATE]
	   ,[FDOCUMENTSTATUS]
	   ,[FRPTLOSTSTATUS]
	   ,[FFORBIDSTATUS]
	   ,[FReceiveAmt]
	   ,[FPreAmt]
	   ,[FPreScore]
	   ,FTHIRDPARTYID
	   ,FTHIRDPARTYTYPE
	   ,FTHIRDPARTYNO
	   , FThirdPartyIdUnique
       ,[FAPPID]
       ,[FCardSource]
	   )
values( 
		@GUESTCARDID
		,@GUESTCARDID
		,@FCREATEORGID,@FCREATEORGID
		,@GUESTID
		--,LTRIM(RTRIM(@GUESTCARDNUMBER)) 
		,@FGuestCardNo
		   ,@FPASSWORD
		   ,@FCARDTYPEID
		   ,@FPUBLISHER
		   ,@FACTIVEDATE
		   ,@FSTARTTIME
		   ,@FENDTIME
		   ,@FEXCHANGETYPEID
		   ,@FSETTLECURRID
		   ,@FPLEDGEAMOUNT
		   ,@FPOUNDAGEAMOUNT
		   ,@FANNUITYAMOUNT
		   ,@FONEBILLAMOUNT
		   ,@FDAYAMOUNT
		   ,@FLIMITTOTALAMOUNT
		   ,@FCREDITAMOUNT
		   ,@FPreAmt
		   ,@FPreAmt
		   ,@FPreAmt
		   ,@FPreAmt
		   ,@FPreScore
		   ,@FPreScore
		   ,@FPreScore
		   ,@FCREATORID
		   ,GETDATE()
		   , 'C'
		   , 'A'
		   , 'A'
		   ,@FReceiveAmt
		   ,@FPreAmt
		   ,@FPreScore
		   ,@FTHIRDPARTYID
		   ,@FTHIRDPARTYTYPE
		   ,@FTHIRDPARTYNO
           ,@FTHIRDPARTYID
           ,@FAPPID
           ,'2'
);
		   
insert into T_CRM_GUESTCARD_L(FPKID, FID, FLOCALEID, FNAME,FAPPNAME)
values(	@CC_L_Seq,	@GUESTCARDID,	2052,	@FGuestCardNo,@FAPPNAME);

insert into T_CRM_GUESTCARD_ISSUE(FISSUEPKID, FID, FISSUEORGID, FISSUEMAN, FISSUEDATE)
select NEWID(), @GUESTCARDID,  FORGID , @FCREATORID, GETDATE() from T_ORG_ORGANIZATIONS;
";
            #endregion
            // All inserts commit together. If ExecuteBatch throws, Complete is never reached, so
            // disposing the scope rolls back guest and card alike.
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                // Executes the whole multi-statement SQL as one SqlObject carrying the merged
                // parameter list.
                DBUtils.ExecuteBatch(ctx, new List<SqlObject> { new SqlObject(sql, ParameterAll) });
                // Must stay inside the using block after the batch; without it the scope rolls
                // back on dispose even when every insert succeeded.
                transactionScope.Complete();
            }
            logS += string.Format("executeBatch:{0}-", (DateTime.Now - start).TotalSeconds.ToString("F"));
            {
                {
                    // Filters the readback to the card just created, using the FID from the
                    // sequence entity; the text is appended after WXLastSQL, so that query must
                    // end where an AND condition is valid.
                    string sWhere = string.Format(" AND t.FID={0} ", sequenceEntity.GuestCardFId);
                    // Adds an FClearPhone column fixed at 0 between WXSelectSQL and WXLastSQL, so
                    // WXSelectSQL must end inside its select list.
                    string c = @"
                                ,0 as FClearPhone";
                    DynamicObjectCollection cardData = DBUtils.ExecuteDynamicObject(ctx, WXSelectSQL + c + WXLastSQL + sWhere);
                    {
                        // Runs only when the rule has a non-empty password. It replaces the
                        // returned FPassword, which the table holds as an MD5 hash, with the
                        // rule's raw value. FClearPhone is set only inside this branch, so with an
                        // empty rule password it stays 0 even when isClearPhone is true.
                        if (dyRule["FPassword"] != null && !string.IsNullOrEmpty(dyRule["FPassword"].ToString()))
                        {
                            foreach (DynamicObject dy in cardData)
                            {
                                dy["FPassword"] = dyRule["FPassword"];
                                if (isClearPhone)
                                {
                                    dy["FClearPhone"] = 1;
                                }
                            }
                        }
                    }
                    // Success means the readback found the inserted card; the
                    // DynamicObjectCollection itself is returned as ReturnValue.
                    response.Result = cardData.Count > 0;
                    response.ReturnValue = cardData;
                    // Logs total seconds, the per-stage timings and the serialized contactInfo
                    // under one tag, and only on this successful path.
                    Logger.Info("CY_AddThirdPartyCard", string.Format("{0}s-{1}-{2}", (DateTime.Now - callStart).TotalSeconds.ToString("F"), logS, KDObjectConverter.SerializeObject(contactInfo)));

                    return response;
                }
            }
        }
    }
}
