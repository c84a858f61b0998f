/*
 * Opens a membership card at a point of sale. It reads the request fields from the posted JSON
 * into locals and fills in a default guest level and card type. It then checks the card number,
 * the state of any existing card and the mobile number, and looks up a guest by that phone. Next
 * it builds a batch of SQL: a guest insert when no guest matches the phone, a card insert when no
 * card matches the number, an update that binds the card to the guest, and one issue row per
 * dispatched organization. The batch runs in one transaction, and the card is then read back as
 * the response. Both lookup helpers query under the shared lockobj.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.JSON;
using IxbeNo.Core.SCM;
using IxbeNo.DE.CRM.App.Core; 
using Kingdee.BOS.Core;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.CRM;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.VerificationHelper;
using IxbeNo.Core.BD;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Contracts;
using System.Data.SqlClient;
using System.Data.Common;
using System.Web.Security;
using System.Web;
using IxbeNo.DE.Contracts.CRM;
using System.Web.Configuration;
using Newtonsoft.Json.Linq;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.SCM.ServiceHelper;
using System.Net.Mail;
using Kingdee.BOS.Log;
namespace IxbeNo.DE.App.Core.CRM
{
    public partial class MembershipService : IMembershipService
    {
        private IxbeNo.DE.Contracts.ResponseInfo POSCreateCard(Kingdee.BOS.Context ctx, IxbeNo.DE.Contracts.ContactInfo contactInfo)
        {
            // This object is returned only at the end, after a successful batch. Each early exit
            // builds its own ResponseInfo instead.
            IxbeNo.DE.Contracts.ResponseInfo response = new IxbeNo.DE.Contracts.ResponseInfo()
            {
                Result = false,
                ReturnValue = string.Empty
            };

            // These defaults stand only until findAction assigns them. All checks below read these
            // locals, not the posted data.
            string guestCardNo = string.Empty;
            string name = string.Empty;
            string cardName = string.Empty;
            string mobile = string.Empty;
            string identifyNo = string.Empty;
            string guestLevel = string.Empty;
            string password = string.Empty;
            string guestcardTypeId = string.Empty;
            DateTime birthday = DateTime.MinValue.Date; //生日
            GuestGender gender = GuestGender.MALE;//性别
            DateTime endTime = DateTime.MaxValue.Date;//有效日期
            int createOrgId = 0;
            int saleEmpolyeeId = 0;

            // This is the caller's flag for reusing a guest already found by phone. When it is
            // false, a phone match stops the call with a 409 result.
            bool isGuestExists = false;
            

            // Copies each posted field into the locals. A missing birthday becomes 1900-01-01, a
            // missing end time becomes 2100-01-01, and a missing gender becomes enum value 0.
            Action<JToken> findAction = (filter) =>
            {
                guestCardNo = filter.GetValue<string>("FGuestCardNo");
                createOrgId = filter.GetValue<int>("FCreateOrgId");
                name = filter.GetValue<string>("FGuestName");
                cardName = filter.GetValue<string>("FSerialNo");
                mobile = filter.GetValue<string>("FMobile");
                identifyNo = filter.GetValue<string>("FCertNo");
                guestLevel = filter.GetValue<string>("FGuestLevel");
                saleEmpolyeeId = filter.GetValue<int>("FBusnissStaffId");
                password = filter.GetValue<string>("FPassword");
                // Only the value 1 counts as true. Any other number leaves the flag false.
                isGuestExists = filter.GetValue<int>("FIsGuestExists") == 1;
                guestcardTypeId = filter.GetValue<string>("FCardTypeId");
                birthday = filter["FBirthday"] != null ? filter.GetValue<DateTime>("FBirthday") : DateTime.Parse("1900-1-1");
                endTime = filter["FEndTime"] != null ? filter.GetValue<DateTime>("FEndTime") : DateTime.Parse("2100-1-1");
                gender = (GuestGender)(filter["FGenderId"] != null ? filter.GetValue<int>("FGenderId") : 0);
            };

            // The validation and SQL parameters below depend on the locals this call fills.
            contactInfo.PostData.HandleToken(findAction);

            var guestNumber = string.Empty;
            // Either value can come back empty. In that case the method throws instead of
            // returning a failed response.
            guestLevel = CardCommon.CheckOrGetDefaultValue(ctx, guestLevel, AssistDateType.GuestLevel);
            guestcardTypeId = CardCommon.CheckOrGetDefaultValue(ctx, guestcardTypeId, AssistDateType.CardLevel);
            if (string.IsNullOrEmpty(guestLevel) || string.IsNullOrEmpty(guestcardTypeId))
            {
                throw new Exception(string.Format("客户类别‘{0}’或卡级别‘{1}’数据错误，请确认是否设置默认值或检查传入参数",
                    guestLevel,guestcardTypeId));
            }
            #region 会员卡验证
            // An empty card number fails before any database lookup.
            if (string.IsNullOrEmpty(guestCardNo))
            {
                return new IxbeNo.DE.Contracts.ResponseInfo()
                {
                    Result = false,
                    ReturnValue = "会员卡号不能为空"
                };
            }
            // The lookup trims the number and inner-joins the locale 2052 name row. A card without
            // that row is therefore treated as new and gets inserted.
            DynamicObjectCollection l_guestCard = GetCardDynamicObjects(ctx, guestCardNo);
            // This placeholder only keeps guestCard non-null. Its fields are read only when the
            // lookup returned a row.
            DynamicObject guestCard = new DynamicObject(l_guestCard.DynamicCollectionItemPropertyType);
            if (l_guestCard.Count > 0)
            {
                guestCard = l_guestCard[0];
                StringBuilder sb = new StringBuilder();
                // The card passes only with status A or B. Every failed rule below adds a line to
                // sb, so the caller gets all problems at once.
                if ((guestCard["FDOCUMENTSTATUS"]).ToString()!="A" && (guestCard["FDOCUMENTSTATUS"]).ToString()!= "B")
                {
                    sb.AppendLine(string.Format("会员卡:{0}已创建。", guestCardNo));
                }
                // Both the forbid status and the lost status must be A.
                if ((guestCard["FFORBIDSTATUS"]).ToString()!= "A" || (guestCard["FRPTLOSTSTATUS"]).ToString()!= "A")
                {
                    sb.AppendLine(string.Format("会员卡:{0}已被禁用或挂失。", guestCardNo));
                }
                // Any guest id above zero means the card is already bound.
                if (int.Parse((guestCard["FGUESTID"]).ToString()) > 0)
                {
                    sb.AppendLine(string.Format("会员卡:{0}已绑定客户，不能被开卡。", guestCardNo));
                }
                // A card whose end date is today already fails. For example, an end date of today
                // gives endDate.Date <= today, which is true.
                DateTime endDate = DateTime.Parse((guestCard["FENDTIME"]).ToString());
                if (endDate.Date <= DateTime.Now.Date)
                {
                    sb.AppendLine(string.Format("会员卡:{0}已过有效期。", guestCardNo));
                }
                // The card must carry a positive FORPOSREGISTER value to be opened here.
                if (int.Parse((guestCard["FORPOSREGISTER"]).ToString()) <= 0)
                {
                    sb.AppendLine(string.Format("会员卡:{0}不具有门店开卡属性。", guestCardNo));
                }
                if (sb.Length > 0)
                {
                    return new IxbeNo.DE.Contracts.ResponseInfo()
                    {
                        Result = false,
                        ReturnValue = sb.ToString()
                    };
                }
            }

            // An empty mobile skips the format check. The phone lookup below still runs with it.
            if (!string.IsNullOrEmpty(mobile) && !CardCommon.IsValidPhoneFormat(mobile))
            {
                return new IxbeNo.DE.Contracts.ResponseInfo()
                {
                    Result = false,
                    ReturnValue = string.Format("手机号码格式不正确：{0}",mobile)
                };
            }

            // Matches stored guests by the encrypted form of the trimmed mobile.
            var l_guest = GetPhoneDynamicObjects(ctx,mobile);
            if (l_guest.Count > 0)
            {
                if (!isGuestExists)
                {
                    // Returns status code 409 paired with the first matching guest row. Nothing is
                    // written in this case.
                    var entity = Tuple.Create(409, l_guest[0]);
                    return new IxbeNo.DE.Contracts.ResponseInfo()
                    {
                        Result = false,
                        ReturnValue = entity
                    };
                }
                // Reuses the first matching guest. Its number is what the bind update joins on.
                guestNumber = (l_guest[0]["FNumber"]).ToString();
            }
            else
            {
                // A new guest asks for exactly one number from the CRM_GUEST bill numbering.
                guestNumber =
                    common.GetBillNo(ctx,"CRM_GUEST", 1).ElementAt(0).BillNo;
            }

            #endregion

            #region 开始开卡

            // An existing card keeps its stored password hash. A new card falls back to the fixed
            // hash constant.
            string vPassword = l_guestCard.Count <= 0 ?
                "d4703f297aedf447c7dd85db46a3d075" : (guestCard["FPASSWORD"]).ToString();

            // A supplied password is hashed to lowercase MD5 hex. This value is written only by
            // the bind update, not by the card insert.
            password = string.IsNullOrEmpty(password) ? vPassword : FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5").ToLower();

            // Statements run in the order they are added. The guest and card inserts must come
            // before the update that joins them by number.
            List<SqlObject> sqlArray = new List<SqlObject>();
            if (l_guest.Count <= 0)
            {
                // The guest FID and FMASTERID share this one sequence value. The locale row takes
                // its own key.
                int guestId = DBServiceHelper.GetSequenceInt32(ctx, "T_BAS_ITEM", 1).ToArray().ElementAt(0);
                int guestLId = DBServiceHelper.GetSequenceInt32(ctx, "T_CRM_GUEST_L", 1).ToArray().ElementAt(0);

                // Writes the guest with member flag 1, document status C and forbid status A. It
                // also writes the guest's name as a locale 2052 row.
                string guestSql = @"/*dialect*/
						INSERT INTO  T_CRM_GUEST 
						( FID 
						, FMASTERID 
						, FCREATEORGID 
						, FUSEORGID 
						, FNUMBER 
						, FMOBILE 
						, FISMEMBER 
						, FBUSINESSSTAFFID 
						, FLEVELID 
						, FCERTTYPE 
						, FCERTNO 
						, FCREATORID 
						, FCREATEDATE 
						, FDOCUMENTSTATUS 
						, FFORBIDSTATUS 
						, FCardNo 
						, FISCONVERT 
						, FBDCUSTOMERID 
						, FBirthday
						, FGenderId
						)
						VALUES
						( @FGuestID 
						, @FGuestID 
						, @FCREATEORGID 
						, @FUSEORGID 
						, @FNUMBER 
						, @FMOBILE 
						, '1' 
						, @FBUSINESSSTAFFID 
						, @FLEVELID 
						, '2462D139-91B1-4722-AB9A-E87FCDDB63D7' 
						, @FCERTNO 
						, @FCREATORID 
						, @FCREATEDATE 
						, 'C' 
						, 'A'
						, '' 
						, 0 
						, 0
						, @FBirthday
						, @FGenderId
						);

						insert into T_CRM_GUEST_L(FPKID, FID, FLOCALEID, FNAME)
						values(@FGuest_L_Id,@FGuestID,2052,@FNAME);";

                List<SqlParam> param = new List<SqlParam>()
                {
                    new SqlParam("@FGuestID",KDDbType.Int32,guestId),
                    new SqlParam("@FGuest_L_Id",KDDbType.Int32,guestLId),
                    new SqlParam("@FCREATEORGID",KDDbType.Int32,createOrgId),
                    new SqlParam("@FUSEORGID",KDDbType.Int32,createOrgId),
                    new SqlParam("@FNUMBER", KDDbType.String,guestNumber),
                    new SqlParam("@FMOBILE", KDDbType.String,CRMPhoneEncrypt.Encrypt(mobile,true)),
                    new SqlParam("@FBUSINESSSTAFFID", KDDbType.Int32,saleEmpolyeeId),
                    new SqlParam("@FLEVELID", KDDbType.String,guestLevel),
                    new SqlParam("@FCERTNO", KDDbType.String,identifyNo),
                    new SqlParam("@FCREATORID", KDDbType.Int32,ctx.UserId),
                    new SqlParam("@FCREATEDATE", KDDbType.DateTime,DateTime.Now),
                    new SqlParam("@FNAME", KDDbType.String,name),
                    new SqlParam("@FBirthday", KDDbType.Date,birthday),
                    new SqlParam("@FGenderId", KDDbType.String,CardCommon.GetGenderId(gender))
                };
                sqlArray.Add(new SqlObject(guestSql, param));
            }
            // A card row is inserted only when the number lookup found none.
            if (l_guestCard.Count <= 0)
            {
                int cardId = DBServiceHelper.GetSequenceInt32(ctx, "T_BAS_ITEM", 1).ToArray().ElementAt(0);
                int clSeq = DBServiceHelper.GetSequenceInt32(ctx, "T_CRM_GUESTCARD_L", 1).ToArray().ElementAt(0);

                // 判断卡身编码是否重复
                if (!string.IsNullOrEmpty(cardName))
                {
                    // The name check holds lockobj, but the insert itself runs later in the batch.
                    // The query has no locale filter, so a matching name in any locale blocks it.
                    lock (lockobj)
                    {
                        var checkCardSql =
                            @"/*dialect*/ select 1 from T_CRM_GUESTCARD_L where FNAME in (@FNAME)";
                        // ExecuteScalar falls back to 0 when no row exists. Only a found row
                        // throws.
                        if (DBUtils.ExecuteScalar<int>(ctx, checkCardSql, 0, new SqlParam("@FNAME", KDDbType.String, cardName)) > 0)
                        { 
                            throw new Exception(string.Format("卡身编码：{0}已存在，不能新增。", cardName));
                        }
                    }
                }

                // Inserts the card unbound (guest 0) with the constant password and database-clock
                // dates. The bind update that follows sets the real guest and password.
                var cardSql= @"/*dialect*/
					INSERT INTO [T_CRM_GUESTCARD]
						   ([FID]
						   ,[FMASTERID]
						   ,[FCREATEORGID]
						   ,[FUSEORGID]
						   ,[FGUESTID]	 
						   ,[FNUMBER]
						   ,[FPASSWORD]
						   ,[FCARDTYPEID]
						   ,[FSTARTTIME]
						   ,[FENDTIME]
						   ,[FEXCHANGETYPEID]
						   ,[FSETTLECURRID]
						   ,[FCREATORID]
						   ,[FCREATEDATE]
						   ,[FMODIFIERID]
						   ,[FMODIFYDATE]
						   ,[FRECEIVEAMT]
						   ,[FACTIVEDATE]
						   ,[FDOCUMENTSTATUS]
						   ,[FRPTLOSTSTATUS]
						   ,[FFORBIDSTATUS]
						   , FThirdPartyIdUnique
                           ,FCardSource 
						   )
					values( 
							@GUESTCARDID
							,@GUESTCARDID
							,@FCREATEORGID
							,@FCREATEORGID
							,0
							,@FNUMBER
							,@FPASSWORD
							,@FCARDTYPEID
							,GETDATE()
							,@FEndTime
							,1
							,1
							,@FCREATORID
							,GETDATE()
							,@FCREATORID
							,GETDATE()
							,0
							,GETDATE()
							, 'C'
							, 'A'
							, 'A'
							, newid()
                            ,'1'
					);
		   
					insert into T_CRM_GUESTCARD_L(FPKID, FID, FLOCALEID, FNAME)
					values(
						@CLSeq,
						@GUESTCARDID,
						2052,
						@FGUESTCARDNAME
					);";
                List<SqlParam> param = new List<SqlParam>()
                {
                    new SqlParam("@FCREATEORGID",KDDbType.Int32,createOrgId),
                    new SqlParam("@GUESTCARDID",KDDbType.Int32,cardId),
                    new SqlParam("@CLSeq",KDDbType.Int32,clSeq),
                    new SqlParam("@FNUMBER", KDDbType.String,guestCardNo),
                    new SqlParam("@FPASSWORD", KDDbType.String,"d4703f297aedf447c7dd85db46a3d075"),
                    new SqlParam("@FCARDTYPEID", KDDbType.String,guestcardTypeId),
                    new SqlParam("@FCREATORID", KDDbType.Int64,ctx.UserId),
                    new SqlParam("@FEndTime", KDDbType.Date,endTime),
                    new SqlParam("@FGUESTCARDNAME", KDDbType.String,string.IsNullOrEmpty(cardName)?guestCardNo:cardName)
                };
                sqlArray.Add(new SqlObject(cardSql, param));

            }
            // Binds the card to the guest by matching both numbers. It marks the card C, stores
            // the password and records the approver and date.
            string updateSql = @"/*dialect*/
					update T_CRM_GUESTCARD set
					FDOCUMENTSTATUS='C', FGUESTID=g.FID, FPASSWORD=@FPASSWORD,
					FAPPROVERID=@FAPPROVERID,  FAPPROVEDATE=@FAPPROVEDATE,FCardSource ='1'
					from T_CRM_GUESTCARD gc, T_CRM_GUEST g
					where gc.FNUMBER in (@FGUESTCARDNUMBER) and g.FNUMBER in (@FGUESTNUMBER);";

            List<SqlParam> updateParam = new List<SqlParam>()
            {
                new SqlParam("@FPASSWORD",KDDbType.String,password),
                new SqlParam("@FAPPROVERID",KDDbType.Int64,ctx.UserId),
                new SqlParam("@FAPPROVEDATE",KDDbType.DateTime,DateTime.Now),
                new SqlParam("@FGUESTCARDNUMBER",KDDbType.String,guestCardNo),
                new SqlParam("@FGUESTNUMBER",KDDbType.String,guestNumber)
            };

            sqlArray.Add(new SqlObject(updateSql, updateParam));

            // Uses the existing card's creating organization, or the request's organization for a
            // new card.
            int guestCardOrgId = l_guestCard.Count > 0 ? Convert.ToInt32(l_guestCard[0]["FCREATEORGID"]) : createOrgId;
            List<int> outOrgIds = CommonService.GetDispatchedOrgIds(ctx, guestCardOrgId);

            // Cross-organization opening needs the request organization in the dispatch list. For
            // example, card organization 100, request organization 200 and dispatch list [300]
            // throws here.
            if(guestCardOrgId != createOrgId && !outOrgIds.Contains(createOrgId)) //如果是跨组织开卡，并且事务组织不在分发组织，则不能开卡
            {
                throw new Exception("当前组织不在当前卡的分发组织中，不能进行开卡操作。");
            }

            // {0} takes the generated value tuples. The card id is resolved by number inside this
            // same statement, so it also finds a card inserted earlier in the batch.
            string updateCardOrgsql = @"/*dialect*/declare @IssueGuestCardId int;
											select @IssueGuestCardId=FID from T_CRM_GUESTCARD 
											where FNUMBER in (@FGUESTCARDNUMBER);

											insert into T_CRM_GUESTCARD_ISSUE
											(FISSUEPKID, FID, FISSUEORGID, FISSUEMAN, FISSUEDATE) 
											values {0} ;";
            StringBuilder issueOrgValues = new StringBuilder();
            foreach (int outOrgId in outOrgIds)
            {
                // Each dispatched organization adds one tuple ending in a comma. The organization
                // id and user id are formatted straight into the SQL text.
                issueOrgValues.AppendLine(string.Format(@"(NEWID(), @IssueGuestCardId, {0}, {1}, GETDATE()),", outOrgId, ctx.UserId));
            }
            // With no dispatched organizations, no issue statement is added.
            if (issueOrgValues.Length > 0)
            {
                // TrimEnd drops AppendLine's final newline, and Substring then drops the last
                // comma. For example, "(…101…),\r\n(…102…),\r\n" becomes "(…101…),\r\n(…102…)".
                string outOrgStr = issueOrgValues.ToString().TrimEnd();
                sqlArray.Add(new SqlObject(string.Format(updateCardOrgsql, outOrgStr.Substring(0, outOrgStr.Length - 1)),
                    new List<SqlParam>() { new SqlParam("@FGUESTCARDNUMBER", KDDbType.String, guestCardNo)}));
            }

            // An exception before Complete leaves the scope uncompleted, so no statement of the
            // batch is kept.
            using (var ts = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
            {
                DBUtils.ExecuteBatch(ctx, sqlArray);
                ts.Complete();
            }

            #endregion

            // Reads the card back with its quotes doubled. Result is true only if the card is
            // found under createOrgId.
            var card = GetGuestCardObject(ctx, createOrgId, $" and T.FNUMBER='{guestCardNo.Replace("'", "''")}'");
            response.Result = card.Count > 0 ;
            response.ReturnValue = card;

            return response;
        }

        /// <summary>
        /// Shares lockobj with the card lookup and the name check. The query reads 20-character
        /// stored mobiles through dbo.cloudde and filters on the 11 characters from position 10.
        /// </summary>
        private DynamicObjectCollection GetPhoneDynamicObjects(Kingdee.BOS.Context ctx, string mobile)
        {
            lock (lockobj)
            {
                string sql = @"/*dialect*/ 
										select tl.FName, t.FId, t.FCreateOrgId,t.FNumber, t.FLevelId
										,case LEN(FMOBILE) when 20 then dbo.cloudde(SUBSTRING(FMOBILE, 10, 11)) else FMOBILE end FMobile
										,t.FDocumentStatus, t.FForbidStatus
										from T_CRM_GUEST t
										left join T_CRM_GUEST_L tl on tl.FID = t.FID and tl.FLOCALEID=2052
										where   SUBSTRING(FMobile, 10, 11) in (@FMOBILE);";
                var retDynamicObjs = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                    new SqlParam("@FMOBILE", KDDbType.String, CRMPhoneEncrypt.Encrypt(mobile.Trim(), false)));
                return retDynamicObjs;
            } 
        }

        /// <summary>
        /// Trims the number and returns the card's status fields, end time and password. Only cards
        /// with a locale 2052 name row are found.
        /// </summary>
        private DynamicObjectCollection GetCardDynamicObjects(Kingdee.BOS.Context ctx, string guestCardNo)
        {
            lock (lockobj)
            {
                string sql = @"/*dialect*/ select tl.FNAME,  t.FNUMBER, t.FID, t.FCREATEORGID, t.FGUESTID, t.FCARDTYPEID, t.FENDTIME,
								t.FDOCUMENTSTATUS, t.FFORBIDSTATUS, t.FRPTLOSTSTATUS, t.FORPOSREGISTER, t.FPASSWORD
								from T_CRM_GUESTCARD t
								inner join T_CRM_GUESTCARD_L tl on tl.FID=t.FID and tl.FLOCALEID=2052
								where FNUMBER in (@FNUMBER);";
                var retDynamicObjs = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                    new SqlParam("@FNUMBER", KDDbType.String, guestCardNo.Trim()));
                return retDynamicObjs;
            }
        }
    }
}
