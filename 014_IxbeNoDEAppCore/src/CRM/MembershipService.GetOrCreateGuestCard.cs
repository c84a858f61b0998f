/*
 * Finds or creates a membership card for a caller identified by a third-party id, a third-party
 * type and a mobile number. GetOrCreateGuestCard reads those values from the posted data and looks
 * up existing rows through GetThirdPartyIdObjects and GetPhoneObjects. Depending on what matches
 * and whether multiple accounts are allowed, it returns the matching cards, binds the third-party
 * id onto an existing card, clears the phone from guests and hands off to AddThirdPartyCard, or
 * adds a card to the existing guest through AddGuestCardOnly. The three lookups share lockobj, and
 * the re-queries after each write reuse WXSelectSQL plus WXLastSQL with an alias t.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Core.CRM;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class MembershipService : IMembershipService
    {
        /// <summary>
        ///  获取或创建会员卡信息
        /// </summary>
        private ResponseInfo GetOrCreateGuestCard(Context ctx, ContactInfo contactInfo)
        {
            // Starts as a failure with an empty string; every path below either replaces these
            // values, returns another method's response or throws.
            ResponseInfo responseInfo = new ResponseInfo
            {
                Result = false,
                ReturnValue = string.Empty
            };
            string thirdPartyType = string.Empty;
            string thirdPartyId = string.Empty;
            string thirdPartyNo = string.Empty;
            string phone = string.Empty;
            bool IsMultiAccount = false;
            string appID = string.Empty;
            string appName = string.Empty;
            string fCreateOrgId = string.Empty;
            int referees = 0;
            // The posted values are only read inside the callback passed to
            // ContactExtension.HandleToken, so these locals are captured and written there. Each
            // string falls back to empty when its lookup yields null.
            ContactExtension.HandleToken(contactInfo.PostData, (filter) =>
            {
                thirdPartyType = filter.Value<string>("FThirdPartyType") ?? string.Empty;
                thirdPartyId = filter.Value<string>("FThirdPartyId") ?? string.Empty;
                thirdPartyNo = filter.GetValue<string>("FThirdPartyNo") ?? string.Empty;
                phone = filter.Value<string>("FMobile") ?? string.Empty;
                // Any positive IsMultiAccount value turns on the multi-card branch further down;
                // zero or a negative value keeps one card per phone.
                IsMultiAccount = filter.GetValue<int>("IsMultiAccount") > 0;
                appID = filter.Value<string>("FAppID") ?? string.Empty;
                appName = filter.Value<string>("FAppName") ?? string.Empty;
                fCreateOrgId = filter.Value<string>("fCreateOrgId") ?? string.Empty;
                referees = filter.Value<int>("FReferees");
            });

            // Third-party type, third-party id and mobile are all required. FThirdPartyNo, the app
            // fields and the org id may stay empty.
            if (string.IsNullOrEmpty(thirdPartyType) || string.IsNullOrEmpty(thirdPartyId) || string.IsNullOrEmpty(phone))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS);
            }

            if (!CRMCommonHelper.IsValidPhoneFormat(phone))
            {
                throw new Exception("手机号格式不正确！");
            }

            // When the existence check reports no match for this third-party id or phone, a card
            // is created directly and no lookups run.
            if (!IsOpenIdOrMobileExists(ctx, thirdPartyId, phone))
            {
                return AddThirdPartyCard(ctx, contactInfo, false);
            }

            // Reused only by the re-query after an existing card is bound. The t alias must match
            // the alias used in WXSelectSQL and WXLastSQL.
            string condition = " AND t.FThirdPartyId=@FThirdPartyIdCond AND t.FThirdPartyType=@FThirdPartyTypeCond ";
            DynamicObjectCollection objectsM = this.GetThirdPartyIdObjects(ctx, thirdPartyId, thirdPartyType);
            DynamicObjectCollection objects = this.GetPhoneObjects(ctx, phone);
            // No active guest carries this phone. A known third-party id that then shows up under
            // a different phone is rejected instead of getting a second card.
            if (objects.Count <= 0)
            {
                if (objectsM.Count > 0)
                {
                    throw new CustomerException(MessageHelper.ERROR_THIRDPARTYIDNOTMATACH);
                }
                return AddThirdPartyCard(ctx, contactInfo, false);
            }
            else
            {
                //既有三方Id，又有手机号的情况，匹配是否存在匹配结果
                if (objectsM.Count > 0)
                {
                    // Both the id and the phone are known. Only the id's rows whose FMobile equals
                    // the plain phone count, and those rows are returned as the result list
                    // without any write.
                    List<DynamicObject> phoneMatches = objectsM.Where(r => r["FMobile"].ToString() == phone).ToList();
                    if (phoneMatches.Count <= 0)
                        throw new CustomerException(MessageHelper.ERROR_THIRDPATRYIDEXISTS);
                    responseInfo.Result = true;
                    responseInfo.ReturnValue = phoneMatches;
                    return responseInfo;
                }

                // From here on the phone has guest rows but the third-party id has none.
                if (!IsMultiAccount)
                {
                    #region 不能绑定多卡

                    //如果存在第三方ID..判断手机号是否可以释放,该手机号在指定应用下只绑定手机号和第三方Id的卡存在
                    if (objects.Any(r => Convert.ToInt32(r["FGuestCardId"]) > 0 && !string.IsNullOrEmpty(r["FThirdPartyId"].ToString().Trim()) && r["FDocumentStatus"].ToString() == "C" && r["FForbidStatus"].ToString() == "A" && r["FRptLostStatus"].ToString() == "A"))
                    {
                        // Releasing the phone is only allowed when such a bound card belongs to
                        // the requested app. A binding under another app leads straight to the
                        // error below.
                        if (objects.Any(r => Convert.ToInt32(r["FGuestCardId"]) > 0 && !string.IsNullOrEmpty(r["FThirdPartyId"].ToString().Trim()) && r["FDocumentStatus"].ToString() == "C" && r["FForbidStatus"].ToString() == "A" && r["FRptLostStatus"].ToString() == "A" && r["FAPPID"] != null && r["FAPPID"].ToString() == appID))
                        {
                            // Blanks the mobile on every guest whose stored mobile slice equals
                            // the encrypted phone. The new card then gets its guest through
                            // AddThirdPartyCard with true.
                            string updatesql = @"/*dialect*/ update T_CRM_GUEST set FMOBILE='' where substring(FMOBILE, 10, 11)=@FMobile";
                            List<SqlParam> updateParams = new List<SqlParam>
                            {
                                new SqlParam("@FMobile", KDDbType.String, CRMPhoneEncrypt.Encrypt(phone, false))
                            };
                            int result = DBUtils.Execute(ctx, updatesql, updateParams);
                            // When zero rows were updated, control falls through to the
                            // phone-mismatch error, the same as when the app does not match.
                            if (result > 0)
                            {
                                return AddThirdPartyCard(ctx, contactInfo, true);
                            }
                        }

                        //异常，表示手机号已存在
                        {
                            throw new CustomerException(MessageHelper.ERROR_PHONENOTMATACH);
                        }
                    }

                    //获取所有的非第三方ID的绑定手机号的卡，并按绑卡消费排序，取第一张卡
                    DynamicObject guestCard = objects.Where(r => Convert.ToInt32(r["FGuestCardId"]) > 0 && string.IsNullOrEmpty(r["FThirdPartyId"].ToString().Trim()) && r["FDocumentStatus"].ToString() == "C" && r["FForbidStatus"].ToString() == "A" && r["FRptLostStatus"].ToString() == "A").OrderByDescending(r => r["FUsableTotalScore"]).OrderByDescending(r => r["FCurrentBalance"]).FirstOrDefault();
                    // The candidate is an active card of this phone with no third-party id. After
                    // both orderings the list is sorted by FCurrentBalance descending, and ties
                    // keep the FUsableTotalScore descending order because OrderByDescending is
                    // stable. With balances 50/50/10 and scores 3/8/20, the card with 50 and 8 is
                    // picked. When no candidate exists, control falls to the new-card step.
                    if (guestCard != null)
                    {
                        // The card id comes from the database row and is formatted into the SQL.
                        // The third-party values go in as parameters.
                        string sql = string.Format(@"/*dialect*/ update T_CRM_GUESTCARD set FTHIRDPARTYID=@FThirdPartyId , FTHIRDPARTYTYPE=@FThirdPartyType, FTHIRDPARTYNO=@FThirdPartyNo where FID={0}", guestCard["FGuestCardId"]);
                        List<SqlParam> bindParams = new List<SqlParam>
                        {
                            new SqlParam("@FThirdPartyId", KDDbType.String, thirdPartyId),
                            new SqlParam("@FThirdPartyType", KDDbType.String, thirdPartyType),
                            new SqlParam("@FThirdPartyNo", KDDbType.String, thirdPartyNo)
                        };
                        // Zero affected rows means the card was not bound, and this is reported as
                        // an error instead of returning stale data.
                        int result = DBUtils.Execute(ctx, sql, bindParams);
                        if (result <= 0)
                        {
                            throw new Exception("绑定已存在会员出现错误。");
                        }

                        // Re-reads by the just-bound id and type so the response has the same
                        // shape as the other lookups. Result is true only if the bound card is
                        // found again.
                        DynamicObjectCollection guestCardobjs = DBUtils.ExecuteDynamicObject(ctx, WXSelectSQL + WXLastSQL + condition, null, null, CommandType.Text,
                            new SqlParam("@FThirdPartyIdCond", KDDbType.String, thirdPartyId),
                            new SqlParam("@FThirdPartyTypeCond", KDDbType.String, thirdPartyType));
                        responseInfo.Result = guestCardobjs.Count > 0;
                        responseInfo.ReturnValue = guestCardobjs;
                        return responseInfo;
                    }

                    #endregion
                }
                else
                {
                    //绑定多卡
                    //如果存在第三方ID..判断手机号是否可以释放,该手机号在指定应用下只绑定手机号和第三方Id的卡存在
                    if (objects.Any(r => Convert.ToInt32(r["FGuestCardId"]) > 0 && !string.IsNullOrEmpty(r["FThirdPartyId"].ToString().Trim()) && r["FDocumentStatus"].ToString() == "C" && r["FForbidStatus"].ToString() == "A" && r["FRptLostStatus"].ToString() == "A" && r["FAPPID"] != null && r["FAPPID"].ToString() == appID))
                    {
                        string updatesql = @"/*dialect*/ update T_CRM_GUEST set FMOBILE='' where substring(FMOBILE, 10, 11)=@FMobile";
                        List<SqlParam> updateParams = new List<SqlParam>
                        {
                            new SqlParam("@FMobile", KDDbType.String, CRMPhoneEncrypt.Encrypt(phone, false))
                        };
                        // If nothing was updated, execution continues to the new-card step for the
                        // existing guest.
                        int result = DBUtils.Execute(ctx, updatesql, updateParams);
                        if (result > 0)
                        {
                            return AddThirdPartyCard(ctx, contactInfo, true);
                        }
                    }
                }

                #region 创建新卡

                // Reached in the single-card branch when no unbound card exists, and in the
                // multi-card branch when the phone was not released. The new card hangs off the
                // guest of the first phone row, which exists because objects is non-empty here.
                return AddGuestCardOnly(ctx, Convert.ToInt32(objects[0]["FGuestId"]), phone, thirdPartyType, thirdPartyId, thirdPartyNo, fCreateOrgId, appID, appName, referees);

                #endregion
            }

        }

        /// <summary>
        /// 获取第三方ID下的客户与卡数据
        /// </summary>
        private DynamicObjectCollection GetThirdPartyIdObjects(Context ctx, string thirdPartyId, string thirdPartyType)
        {
            // Serialises this read with GetPhoneObjects and the duplicate check in
            // AddGuestCardOnly, which share lockobj.
            lock (lockobj)
            {
                string condition = " AND t.FThirdPartyId=@FThirdPartyIdCond AND t.FThirdPartyType=@FThirdPartyTypeCond ";
                var objects = DBUtils.ExecuteDynamicObject(ctx, WXSelectSQL + WXLastSQL + condition, null, null, CommandType.Text,
                    new SqlParam("@FThirdPartyIdCond", KDDbType.String, thirdPartyId),
                    new SqlParam("@FThirdPartyTypeCond", KDDbType.String, thirdPartyType));
                return objects;
            }
        }

        /// <summary>
        /// 获取手机号下的客户与卡数据
        /// </summary>
        private DynamicObjectCollection GetPhoneObjects(Context ctx, string phone)
        {
            // The left join keeps guests without cards, and those rows carry no card id, so
            // callers filter on FGuestCardId > 0. The isnull defaults let callers call ToString
            // and Trim on the status and id columns. Only guests with status C and forbid status A
            // are returned.
            string sql = @"/*dialect*/ 
									select gc.FThirdPartyType, isnull(gc.FThirdPartyId, '') FThirdPartyId, g.FID FGuestId, gc.FID FGuestCardId
									,gc.FCurrentBalance, gc.FUsableTotalScore
									, isnull(gc.FDocumentStatus,'') FDocumentStatus, isnull(gc.FForbidStatus, '') FForbidStatus
									, isnull(gc.FRptLostStatus, '') FRptLostStatus
                                    , gc.FAPPID
									from T_CRM_GUEST g
									left join T_CRM_GUESTCARD gc on gc.FGUESTID= g.FID
									where  g.FDOCUMENTSTATUS='C' and g.FFORBIDSTATUS='A'
									and substring(FMOBILE, 10, 11)=@FMobile ";
            // The stored mobile is compared in encrypted form, so the plain phone is encrypted
            // with the same call used when releasing a phone, outside the lock.
            string encryptedPhone = CRMPhoneEncrypt.Encrypt(phone, false);
            lock (lockobj)
            {
                var objects = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                    new SqlParam("@FMobile", KDDbType.String, encryptedPhone));
                return objects;
            }
        }

        /// <summary>
        /// Creates one card for an existing guest id and returns the rows found again by
        /// third-party id and type. referees defaults to -1, which never selects the commission
        /// card type.
        /// </summary>
        private ResponseInfo AddGuestCardOnly(Context ctx, int FGuestId, string mobile, string thirdPartyType, string thirdPartyId, string thirdPartyNo, string fCreateOrgId, string appId, string appName, int referees = -1)
        {
            ResponseInfo responseInfo = new ResponseInfo
            {
                Result = false,
                ReturnValue = string.Empty
            };

            // The third-party id is both the duplicate-check key and the value written to
            // FThirdPartyIdUnique, so it must be present.
            if (string.IsNullOrEmpty(thirdPartyId))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS);
            }

            // The card rule supplies the org, card type, amounts, dates, password and creator.
            // Without it nothing can be inserted.
            DynamicObject wxrule = CardCommon.GetWxRule(ctx);
            if (wxrule == null)
            {
                throw new CustomerException(MessageHelper.ERROR_NOCREATEWXCARDRULE);
            }
            // An empty org id from the caller falls back to the rule's creating org, and that
            // value is written as both the create org and the use org.
            if (string.IsNullOrEmpty(fCreateOrgId))
            {
                fCreateOrgId = wxrule["FCREATEORGID"].ToString();
            }

            lock (lockobj)
            {
                // Matches on the id alone, whatever the third-party type, so the same id under
                // another type is also refused.
                string checksql = @"/*dialect*/select 1 from T_CRM_GUESTCARD where FTHIRDPARTYID in (@FThirdPartyIdCheck); ";
                if (DBUtils.ExecuteScalar<int>(ctx, checksql, 0, new SqlParam("@FThirdPartyIdCheck", KDDbType.String, thirdPartyId)) > 0)
                {
                    throw new Exception("当前第三方ID已存在不能新增。");
                }
            }

            // One batch inserts the card, with FID and FMASTERID set to the same sequence id and
            // balances and scores seeded from the rule's preset amount and score. It then adds the
            // card's name row with the card number and app name, plus one issue row for each row
            // in T_ORG_ORGANIZATIONS.
            string strSql = @"/*dialect*/

				   INSERT INTO [T_CRM_GUESTCARD]
				   ([FID]
                   ,[FMASTERID]
				   ,[FCREATEORGID]
                   ,[FUSEORGID]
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
				   ,FThirdPartyIdUnique
                   ,FAPPID
                   ,[FCardSource]
				   )
			values( 
					@GUESTCARDID
					,@GUESTCARDID
					,@FCREATEORGID
                    ,@FCREATEORGID
					,@FGUESTID
					,LTRIM(RTRIM(@GUESTCARDNUMBER)) 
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
					values(
						@CLSeq,
						@GUESTCARDID,
						2052,
						@GUESTCARDNUMBER,
                        @FAPPNAME
					);

					insert into T_CRM_GUESTCARD_ISSUE(FISSUEPKID, FID, FISSUEORGID, FISSUEMAN, FISSUEDATE)
					select NEWID(), @GUESTCARDID,  FORGID , @FCREATORID, GETDATE() from T_ORG_ORGANIZATIONS;
					";

            #region 参数


            // The sequence helper supplies the card id, the id of the name row and the card number
            // used in the batch.
            WechatCardSeqEntity seqEntity = new WechatCardSeqEntity();
            seqEntity = GetWxCardSeqHelper.GetSeqEntity(ctx);
            var guestCardFId = seqEntity.GuestCardFId;
            var guestCard_LFId = seqEntity.GuestCard_LFId;

            CommissionEntity comm = CRMParameter.GetFxSet(ctx);
            string fcardtype = string.Empty;
            // The commission card type is used only when the commission setting's FStatue is 1 and
            // a positive referee value was posted. In every other case, including the default -1,
            // the rule's card type applies.
            if (comm.FStatue == 1 && referees > 0)
            {
                fcardtype = comm.FCardtype;
            }
            else
            {
                fcardtype = wxrule["FCARDTYPEID"].ToString();
            }

            // The stored password is the MD5 hash of the rule's password, as produced by
            // CRMCommonHelper.GetMD5Hash.
            List<SqlParam> dbSqlParams = new List<SqlParam>
			{
				new SqlParam("@GUESTCARDID", KDDbType.Int32, guestCardFId),
				new SqlParam("@CLSeq", KDDbType.Int32, guestCard_LFId),
				new SqlParam("@FCREATEORGID",KDDbType.Int64,fCreateOrgId),
				new SqlParam("@FPrefix",KDDbType.String, wxrule["FPREFIX"]),
				new SqlParam("@GUESTCARDNUMBER",KDDbType.String, seqEntity.GuestCardNo),
				new SqlParam("@FValueLen",KDDbType.Int32, wxrule["FVALUELEN"].ToString().Trim()),
				new SqlParam("@FStart",KDDbType.Int32, wxrule["FSTART"]),
				new SqlParam("@FAppendix",KDDbType.String, wxrule["FAPPENDIX"].ToString().Trim()),
				new SqlParam("@FPASSWORD", KDDbType.String,CRMCommonHelper.GetMD5Hash(Convert.ToString(wxrule["FPASSWORD"]))),
				new SqlParam("@FCARDTYPEID", KDDbType.String,fcardtype),
				new SqlParam("@FPUBLISHER",KDDbType.String,wxrule["FPUBLISHER"]),
				new SqlParam("@FACTIVEDATE",KDDbType.DateTime,DateTime.Now.Date),
				new SqlParam("@FSTARTTIME",KDDbType.DateTime,wxrule["FSTARTTIME"]),
				new SqlParam("@FENDTIME",KDDbType.DateTime,wxrule["FENDTIME"]),
				new SqlParam("@FEXCHANGETYPEID",KDDbType.Int64,wxrule["FEXCHANGETYPEID"]),
				new SqlParam("@FSETTLECURRID",KDDbType.Int64,wxrule["FSETTLECURRID"]),
				new SqlParam("@FPLEDGEAMOUNT",KDDbType.Decimal,wxrule["FPLEDGEAMOUNT"]),
				new SqlParam("@FPOUNDAGEAMOUNT",KDDbType.Decimal,wxrule["FPOUNDAGEAMOUNT"]),
				new SqlParam("@FANNUITYAMOUNT",KDDbType.Decimal,wxrule["FANNUITYAMOUNT"]),
				new SqlParam("@FONEBILLAMOUNT",KDDbType.Decimal,wxrule["FONEBILLAMOUNT"]),
				new SqlParam("@FDAYAMOUNT",KDDbType.Decimal,wxrule["FDAYAMOUNT"]),
				new SqlParam("@FLIMITTOTALAMOUNT",KDDbType.Decimal,wxrule["FLIMITTOTALAMOUNT"]),
				new SqlParam("@FCREDITAMOUNT",KDDbType.Decimal,wxrule["FCREDITAMOUNT"]),
				new SqlParam("@FReceiveAmt",KDDbType.Decimal,wxrule["FRECEIVEAMT"]),
				new SqlParam("@FPreAmt",KDDbType.Decimal,wxrule["FPREAMT"]),
				new SqlParam("@FPreScore",KDDbType.Decimal,wxrule["FPRESCORE"]),
				new SqlParam("@FCREATORID",KDDbType.Int64,wxrule["FCREATORID"]),
				new SqlParam("@FTHIRDPARTYID", KDDbType.String,thirdPartyId),
				new SqlParam("@FTHIRDPARTYTYPE", KDDbType.String,thirdPartyType),
				new SqlParam("@FTHIRDPARTYNO", KDDbType.String,thirdPartyNo),
                new SqlParam("@FGUESTID", KDDbType.Int32,FGuestId),
				new SqlParam("@FAPPID", KDDbType.String,appId),
                new SqlParam("@FAPPNAME", KDDbType.String,appName),
			};
            #endregion

            // A count of zero means the batch inserted nothing, and the method then throws instead
            // of returning an empty success.
            int result = DBUtils.Execute(ctx, strSql, dbSqlParams);
            if (result > 0)
            {
                string condition = " AND t.FThirdPartyId=@FThirdPartyIdCond AND t.FThirdPartyType=@FThirdPartyTypeCond ";
                DynamicObjectCollection guestCardobjs = DBUtils.ExecuteDynamicObject(ctx, WXSelectSQL + WXLastSQL + condition, null, null, CommandType.Text,
                    new SqlParam("@FThirdPartyIdCond", KDDbType.String, thirdPartyId),
                    new SqlParam("@FThirdPartyTypeCond", KDDbType.String, thirdPartyType));
                // Each returned row gets the rule's FPassword value as stored in the rule, not the
                // hash that was inserted, whenever that value is non-empty.
                if (wxrule["FPassword"] != null && !string.IsNullOrEmpty(wxrule["FPassword"].ToString()))
                {
                    foreach (var item in guestCardobjs)
                    {
                        item["FPassword"] = wxrule["FPassword"];
                    }
                }
                // Result depends on the re-query finding the card, not only on the insert count.
                responseInfo.Result = guestCardobjs.Count > 0;
                responseInfo.ReturnValue = guestCardobjs;
            }
            else
            {
                throw new Exception("Cloud新增会员脚本执行失败！");
            }

            return responseInfo;
        }
    }
}
