/*
 * Creates a guest and a member card bound to it from posted JSON and returns the stored card. The
 * private method reads the fields from contactInfo.PostData through a callback and hashes the
 * password. Under the shared lockobj it checks the mobile number, reserves ids and bill numbers,
 * and queues parameterized SQL for the guest, its localized name, the card, the card's localized
 * name and one issue row per dispatched organization. It runs that batch in a transaction, then
 * reads the card back by number with GetGuestCardObject to fill the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata.FormElement;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using Kingdee.BOS.App.Core;
using IxbeNo.DE.Core;
using System.Transactions;
using Newtonsoft.Json.Linq;
using System.Web.Security;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 会员卡实现
    /// </summary>
    public partial class MembershipService : IMembershipService
    {
        /// <summary>
        /// 添加常旅客和会员卡
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        private ResponseInfo AddGuestAndCard(Context ctx, ContactInfo contactInfo)
        {
            // The response starts as a failure and is only changed after the batch has run and the
            // card has been read back.
            ResponseInfo rif = new ResponseInfo
            {
                Result = false,
                ReturnValue = string.Empty
            };

            // These defaults stay in place if HandleToken never invokes the callback below.
            string name = string.Empty;
            string mobile = string.Empty;
            string identifyNo = string.Empty;
            string guestLevel = string.Empty;
            string password = string.Empty;
            string guestcardTypeId = string.Empty;
            int createOrgId = 0;
            int saleEmpolyeeId = 0;
            DateTime birthday = DateTime.MinValue.Date;
            GuestGender gender = GuestGender.MALE;
            DateTime endTime = DateTime.MaxValue.Date;
            // The lambda writes into the captured locals, so the parsed values reach the rest of
            // the method through the closure rather than through a return value.
            ContactExtension.HandleToken(contactInfo.PostData,
                (JToken filter) =>
                {
                    createOrgId = filter.GetValue<int>("FCreateOrgId");
                    name = filter.GetValue<string>("FGuestName");
                    mobile = filter.GetValue<string>("FMobile");
                    identifyNo = filter.GetValue<string>("FCertNo");
                    guestLevel = filter.GetValue<string>("FGuestLevel");
                    saleEmpolyeeId = filter.GetValue<int>("FBusnissStaffId");
                    password = filter.GetValue<string>("FPassword");
                    guestcardTypeId = filter.GetValue<string>("FCardTypeId");
                    // Missing dates fall back to 1900-1-1 for the birthday and 2100-1-1 for the
                    // card end time.
                    birthday = filter["FBirthday"] != null ? filter.GetValue<DateTime>("FBirthday") : DateTime.Parse("1900-1-1");
                    endTime = filter["FEndTime"] != null ? filter.GetValue<DateTime>("FEndTime") : DateTime.Parse("2100-1-1");
                    // A missing gender becomes (GuestGender)0. CardCommon.GetGenderId later turns
                    // the enum into the value stored in FGenderId.
                    gender = (GuestGender)(filter["FGenderId"] != null ? filter.GetValue<int>("FGenderId") : 0);
                });

            // An empty password is replaced by a fixed stored hash. Any other password is stored
            // as its lower-case MD5 hex digest, so the card never holds the plain text.
            password = string.IsNullOrEmpty(password) ? "d4703f297aedf447c7dd85db46a3d075" : FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5").ToLower();
            List<SqlObject> objectsList = new List<SqlObject>();
            // Holding the lock from the duplicate check through the insert and the read-back stops
            // two callers sharing lockobj from both passing the phone check for the same mobile
            // before either has inserted.
            lock (lockobj)
            {
                // An empty mobile skips both checks. A badly formatted one returns a failed
                // response with a message instead of throwing.
                if (!string.IsNullOrEmpty(mobile) && !CardCommon.IsValidPhoneFormat(mobile))
                {
                    return new ResponseInfo
                    {
                        Result = false,
                        ReturnValue = string.Format("手机号码格式不正确：{0}", mobile)
                    };
                }

                //没有填手机时可以重复添加
                if (!string.IsNullOrEmpty(mobile) && CRMCommonHelper.IsExistPhoneNumber(ctx, mobile, ""))
                {
                    // A duplicate phone throws a CustomerException, unlike the format error, so
                    // the caller gets an exception and no ResponseInfo.
                    throw new CustomerException(MessageHelper.ERROR_PHONEDUPLICATE, "");
                }
                // One call reserves two ids from the T_BAS_ITEM sequence. The first becomes the
                // guest FID and the second the card FID.
                var icNumberId = DBServiceHelper.GetSequenceInt32(ctx, "T_BAS_ITEM", 2);
                var FGuestID = icNumberId[0];
                var guestCardId = icNumberId[1];
                // The localized rows for the guest and the card take their keys from their own
                // sequences.
                int FGuest_L_Id = DBServiceHelper.GetSequenceInt32(ctx, "T_CRM_GUEST_L", 1).ToArray().ElementAt(0);
                int CLSeq = DBServiceHelper.GetSequenceInt32(ctx, "T_CRM_GUESTCARD_L", 1).ToArray().ElementAt(0);
                // The generated card number is used again later, both to resolve the card id in
                // the issue SQL and to find the card when it is read back.
                string guestNumber = common.GetBillNo(ctx, "CRM_GUEST", 1, null).ElementAt(0).BillNo;
                string guestCardNumber = common.GetBillNo(ctx, "CRM_GuestCard", 1, null).ElementAt(0).BillNo;


                //客户表
                string guestInsertSql = @"/*dialect*/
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
                // The use organization is set to the create organization. The mobile is encrypted
                // before it is stored, so it is not written in plain form.
                List<SqlParam> guestParams = new List<SqlParam>{
                new SqlParam("@FGuestID", KDDbType.Int32, FGuestID),
                new SqlParam("@FGuest_L_Id", KDDbType.Int32, FGuest_L_Id),
                new SqlParam("@FCREATEORGID", KDDbType.Int32, createOrgId),
                new SqlParam("@FUSEORGID", KDDbType.Int32, createOrgId),
                new SqlParam("@FNUMBER", KDDbType.String, guestNumber),
                new SqlParam("@FMOBILE", KDDbType.String, CRMPhoneEncrypt.Encrypt(mobile, true)),
                new SqlParam("@FBUSINESSSTAFFID", KDDbType.Int32, saleEmpolyeeId),
                new SqlParam("@FLEVELID", KDDbType.String, guestLevel),
                new SqlParam("@FCERTNO", KDDbType.String, identifyNo),
                new SqlParam("@FCREATORID", KDDbType.Int32, ctx.UserId),
                new SqlParam("@FCREATEDATE", KDDbType.DateTime, DateTime.Now),
                new SqlParam("@FNAME", KDDbType.String, name),
                new SqlParam("@FBirthday", KDDbType.Date, birthday),
                new SqlParam("@FGenderId", KDDbType.String, CardCommon.GetGenderId(gender)),
            };
                // Statements are only queued here. Nothing reaches the database until ExecuteBatch
                // runs.
                objectsList.Add(new SqlObject(guestInsertSql, guestParams));

                // The start, active, create and modify times come from the database's GETDATE(),
                // and FThirdPartyIdUnique gets a fresh newid(). FGUESTID links the card to the
                // guest row queued above. The card's localized name row stores the card number as
                // its name.
                string insertSql = @"/*dialect*/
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
							,@FBINDGUESTID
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
                            ,'2'
					);
		   
					insert into T_CRM_GUESTCARD_L(FPKID, FID, FLOCALEID, FNAME)
					values(
						@CLSeq,
						@GUESTCARDID,
						2052,
						@FNUMBER
					);";

                List<SqlParam> paramList = new List<SqlParam>()
			    {
				    new SqlParam("@FCREATEORGID", KDDbType.Int32, createOrgId),
				    new SqlParam("@FBINDGUESTID", KDDbType.Int32, FGuestID),
				    new SqlParam("@GUESTCARDID", KDDbType.Int32, guestCardId),
				    new SqlParam("@CLSeq", KDDbType.Int32, CLSeq),
				    new SqlParam("@FNUMBER", KDDbType.String, guestCardNumber),
				    new SqlParam("@FPASSWORD", KDDbType.String, password),
				    new SqlParam("@FCARDTYPEID", KDDbType.String, guestcardTypeId),
			        new SqlParam("@FCREATORID", KDDbType.Int64, ctx.UserId),
				    new SqlParam("@FEndTime",KDDbType.Date, endTime)
			    };
                objectsList.Add(new SqlObject(insertSql, paramList));

                //取发卡组织列表
                List<int> orgIdList = CommonService.GetDispatchedOrgIds(ctx, createOrgId);
                // @IssueGuestCardId is looked up by the card number inserted earlier in the same
                // batch, so this statement must be queued after the card insert. {0} is filled
                // with the VALUES tuples built below.
                var issueInsertSql = @"/*dialect*/declare @IssueGuestCardId int;
											select @IssueGuestCardId=FID from T_CRM_GUESTCARD 
											where FNUMBER in (@FGUESTCARDNUMBER);

											insert into T_CRM_GUESTCARD_ISSUE
											(FISSUEPKID, FID, FISSUEORGID, FISSUEMAN, FISSUEDATE) 
											values {0} ;";

                StringBuilder builder = new System.Text.StringBuilder();
                // orgId and UserId are formatted straight into the SQL text as integers, and each
                // tuple ends with a comma.
                foreach (int orgId in orgIdList)
                {
                    builder.AppendLine(string.Format("(NEWID(), @IssueGuestCardId, {0}, {1}, GETDATE()),", orgId, ctx.UserId));
                }
                // With no dispatched organizations no issue statement is queued. With orgs 101 and
                // 102, the builder holds two tuple lines, each ending in ",\r\n". TrimEnd removes
                // the final newline and Substring removes the final comma, which leaves a valid
                // VALUES list.
                if (builder.Length > 0)
                {
                    string sqlValue = builder.ToString().TrimEnd();
                    objectsList.Add(new SqlObject(
                        string.Format(issueInsertSql, sqlValue.Substring(0, sqlValue.Length - 1)),
                        new List<SqlParam> { new SqlParam("@FGUESTCARDNUMBER", KDDbType.String, guestCardNumber) }));
                }

                // Complete is reached only if ExecuteBatch returns without throwing. If it throws,
                // the scope is disposed uncompleted and the guest, card and issue rows are not
                // committed.
                using (var tranction = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    DBUtils.ExecuteBatch(ctx, objectsList);
                    tranction.Complete();
                }
                // The card is read back by the generated number. Result is true only if that read
                // finds a row, and ReturnValue carries the whole collection.
                DynamicObjectCollection guestCard = GetGuestCardObject(ctx, createOrgId, string.Format(" and T.FNUMBER='{0}'", guestCardNumber));
                rif.Result = guestCard.Count > 0;
                rif.ReturnValue = guestCard;
                return rif;
            }
        }
    }
}
