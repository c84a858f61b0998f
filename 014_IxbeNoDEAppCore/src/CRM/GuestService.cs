/*
 * Handles guest (customer) requests chosen by an action name: it looks up, creates, updates and
 * deletes guest records and manages a guest's delivery addresses, all through direct SQL. Process
 * picks the handler from the second '/' segment of the action name and turns any exception into a
 * failed ResponseInfo with a message. Most handlers read their inputs from the request's PostData
 * through ContactExtension.HandleToken, whose callback receives the parsed filter. Writes are
 * batched and run inside a KDTransactionScope, then the affected rows are read back with the
 * shared selectSql or the address query and returned as ReturnValue. A guest is a T_CRM_GUEST row
 * plus a locale 2052 row in T_CRM_GUEST_L; an address is a T_ECC_CARRYADDRESS row linked to the
 * guest through T_CRM_GUESTADDRESS.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core.RETAIL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Core.CRM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// Every handler builds its own ResponseInfo and SQL on each call; the only fields are
    /// commonService and the static selectSql.
    /// </summary>
    public class GuestService : IGuestService
    {
        /// <summary>
        /// Used only by AddGuest, to draw the next bill number under the "CRM_GUEST" rule, which
        /// becomes the new guest's FNUMBER.
        /// </summary>
        private CommonService commonService = new CommonService();
        /// <summary>
        /// Routes one request to its handler and always returns a ResponseInfo rather than
        /// throwing. The action is matched case-insensitively, so "crm/AddAddress" and
        /// "crm/addaddress" both reach AddAddress.
        /// </summary>
        public ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            // Starts as a failure, so an unknown action returns Result false with only the message
            // from the default branch.
            ResponseInfo responseInfo = new ResponseInfo() { Result = false };

            try
            {
                // Takes the second segment after splitting on '/': "crm/Get" gives "Get". An
                // action name with no '/' makes ElementAt throw, and the general catch below turns
                // that into an error response.
                string actionName = contactInfo.ActionName.Split('/').ElementAt(1);
                switch (actionName.ToLower())
                {
                    case "get":
                        responseInfo = GetGuest(ctx, contactInfo);
                        break;
                    case "update":
                        // When CardCommon.GetVipPlatform returns "1", the update goes to
                        // VIPCardService.UpdateGuest and the local UpdateGuest is skipped; any
                        // other value falls through to the local update.
                        if ("1" == CardCommon.GetVipPlatform(ctx))
                        {
                            responseInfo = IxbeNo.DE.App.Core.RETAIL.VIPCardService.UpdateGuest(ctx, contactInfo);//VIP平台更新会员
                            break;
                        }

                        responseInfo = UpdateGuest(ctx, contactInfo);
                        break;
                    case "add":
                        responseInfo = AddGuest(ctx, contactInfo);
                        break;
                    case "delete":
                        responseInfo = DeleteGuest(ctx, contactInfo);
                        break;
                    case "address":
                        responseInfo = GetAddress(ctx, contactInfo);
                        break;
                    case "addaddress":
                        // Ticks count 100-nanosecond units, so dividing the elapsed ticks by
                        // 10,000,000 yields seconds: 25,000,000 ticks is logged as 2.5 seconds,
                        // followed by the serialized request.
                        long addTime = DateTime.Now.Ticks;
                        responseInfo = AddAddress(ctx, contactInfo);
                        Logger.Info("CY_CRM_addaddress", $"{((DateTime.Now.Ticks - addTime) / 10000000.0000).ToString("F") }s-{KDObjectConverter.SerializeObject(contactInfo)}");
                        break;
                    case "modifyaddress":
                        // Same timing log as addaddress, written under its own log key.
                        long modifyTime = DateTime.Now.Ticks;
                        responseInfo = ModifyAddress(ctx,contactInfo);
                        Logger.Info("CY_CRM_modifyaddress", $"{((DateTime.Now.Ticks - modifyTime) / 10000000.0000).ToString("F")}s-{KDObjectConverter.SerializeObject(contactInfo)}");
                        break;
                    case "deleteaddress":
                        responseInfo = DeleteAddress(ctx, contactInfo);
                        break;
                    default:
                        responseInfo.ReturnValue = "未找到对应方法。";
                        break;
                }
            }
            catch (CustomerException cex)
            {
                // Business errors carry an error code, and the same code-built message goes both
                // to the log and to the caller.
                Logger.Error("CY_GuestServiceError", $"{KDObjectConverter.SerializeObject(contactInfo)}{MessageHelper.BuildMessage(cex.errorCode, "")}", cex);
                responseInfo.Result = false;
                responseInfo.ReturnValue = MessageHelper.BuildMessage(cex.errorCode, "");
            }
            catch (Exception ex)
            {
                // Any other exception is handled here, including a malformed action name and the
                // plain Exception throws in the handlers. The caller gets the exception's message
                // through BuildExceptionMessage, and the serialized request is logged with the
                // exception.
                Logger.Error("CY_GuestServiceError", $"{KDObjectConverter.SerializeObject(contactInfo)}", ex);
                responseInfo.Result = false;
                responseInfo.ReturnValue = MessageHelper.BuildExceptionMessage(ex.Message);
            }
            return responseInfo;
        }

        /// <summary>
        /// 创建客户
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        private ResponseInfo AddGuest(Context ctx, ContactInfo contactInfo)
        {
            // res is filled inside the HandleToken callback; unless the callback sets it, the
            // caller gets Result false with an empty ReturnValue.
            ResponseInfo res = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            // The guest row reuses the new id for both FID and FMASTERID and the one org for both
            // create and use org. It is inserted already at document status 'C' and forbid status
            // 'A', flagged member 1 and agreement customer 0. Creator, modifier and approver are
            // all the current user, and one timestamp @FDATE fills the enrol, create, modify and
            // approve dates.
            string insertGuestSql = @"/*dialect*/
						INSERT INTO  T_CRM_GUEST 
									   ( FID 
									   , FMASTERID 
									   , FCREATEORGID 
									   , FUSEORGID 
									   , FNUMBER 
									   , FGENDERID 
									   , FMOBILE 
									   , FBIRTHDAY 
									   , FENROLLDATE 
									   , FISMEMBER 
									   , FISAGREEMENTCUST 
									   , FLEVELID 
									   , FGUESTGROUP 
									   , FCREATORID 
									   , FCREATEDATE 
									   , FMODIFIERID 
									   , FMODIFYDATE 
									   , FAPPROVERID 
									   , FAPPROVEDATE 
									   , FDOCUMENTSTATUS 
									   , FFORBIDSTATUS 
									  )
								VALUES
									   (@FID 
									   ,@FID 
									   ,@FCREATEORGID 
									   ,@FCREATEORGID 
									   ,@FNUMBER 
									   ,@FGENDERID 
									   ,@FMOBILE 
									   ,@FBIRTHDAY 
									   ,@FDATE 
									   ,1
									   ,0 
									   ,@FLEVELID 
									   ,@FGUESTGROUP 
									   ,@FCREATORID 
									   ,@FDATE 
									   ,@FCREATORID 
									   ,@FDATE 
									   ,@FCREATORID 
									   ,@FDATE 
									   ,'C'
									   ,'A' 
									  );";
            // Only the locale 2052 text row is written, with an empty short name and note;
            // selectSql joins on that same locale, so reads show the name from this row.
            string strGuestL = @"/*dialect*/
				insert into T_CRM_GUEST_L(FPKID, FID, FLOCALEID, FNAME, FGUESTSHORTNAME, FNOTE, FDESCRIPTION)
				values(@FPKID, @FID, 2052, @FNAME, '', '', @FDESCRIPTION);
			";

            ContactExtension.HandleToken(contactInfo.PostData, (filter) =>
            {

                // The guest id comes from the T_BAS_ITEM sequence and the text-row key from the
                // T_CRM_GUEST_L sequence; the guest id is later used for both inserts and for the
                // read-back.
                int[] ids = DBServiceHelper.GetSequenceInt32(ctx, "T_BAS_ITEM", 1).ToArray();
                int rid = DBServiceHelper.GetSequenceInt32(ctx, "T_CRM_GUEST_L", 1).ToArray()[0];
                // The guest number is the first bill number returned for the "CRM_GUEST" rule.
                string guestNo = this.commonService.GetBillNo(ctx, "CRM_GUEST").ElementAt(0).BillNo;
                long lngFCreateOrgId = filter.GetValue<long>("FCreateOrgId");
                // The incoming integer is cast straight to GuestGender, and CardCommon.GetGenderId
                // maps it to the stored gender id.
                string gendlerId = CardCommon.GetGenderId((GuestGender)filter.GetValue<int>("FGenderId"));//前端传参 1：男 2：女
                // When no birthday is sent, the birthday is stored as null.
                object birthday = filter["FBirthDay"] != null ? (object)filter.GetValue<DateTime>("FBirthDay") : DBNull.Value;
                string levelId = filter.GetValue<string>("FLevelId");
                string userGroup = filter.GetValue<string>("FUserGroup");
                string name = filter.GetValue<string>("FName");
                string description = filter.GetValue<string>("FDescription");
                string phoneNum = filter.GetValue<string>("FMobile");
                // The duplicate check gets the plain phone number, while the column is written
                // encrypted through CRMPhoneEncrypt.Encrypt; a duplicate aborts with
                // ERROR_PHONEDUPLICATE before any insert runs.
                if (CRMCommonHelper.IsExistPhoneNumber(ctx, phoneNum))
                {
                    throw new CustomerException(MessageHelper.ERROR_PHONEDUPLICATE, "");
                }

                var sqlbuilder = new List<SqlObject>();

                sqlbuilder.Add(new SqlObject(insertGuestSql, new List<SqlParam>() {
                                new SqlParam("@FID",KDDbType.Int32, ids[0]),
                                new SqlParam("@FCREATEORGID",KDDbType.Int32,lngFCreateOrgId),
                                new SqlParam("@FNUMBER",KDDbType.String, guestNo) ,
                                new SqlParam("@FGENDERID", KDDbType.String, gendlerId),
                                new SqlParam("@FMOBILE",KDDbType.String, CRMPhoneEncrypt.Encrypt( phoneNum)),
                                new SqlParam("@FBIRTHDAY",KDDbType.DateTime ,birthday),
                                new SqlParam("@FDATE",KDDbType.DateTime , DateTime.Now),
                                new SqlParam("@FLEVELID", KDDbType.String, levelId),
                                new SqlParam("@FGUESTGROUP", KDDbType.String, userGroup),
                                new SqlParam("@FCREATORID", KDDbType.Int32, ctx.UserId)}));

                sqlbuilder.Add(new SqlObject(strGuestL, new List<SqlParam>() {
                                new SqlParam("@FPKID", KDDbType.Int32, rid),
                                new SqlParam("@FID",KDDbType.Int32,ids[0]),
                                new SqlParam("@FNAME", KDDbType.String, name),
                                new SqlParam("@FDESCRIPTION", KDDbType.String, description)}));
                // Both inserts and the read-back run in one ambient transaction, so the read sees
                // the new rows, and Result is true only when GetGuestObject finds the new id. If
                // any step throws, Complete is never reached and the inserts are rolled back.
                using (KDTransactionScope tsservice = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    DBUtils.ExecuteBatch(ctx, sqlbuilder);
                    DynamicObjectCollection dynamicObjs = GetGuestObject(ctx, ids[0]);
                    res.Result = dynamicObjs.Count > 0;
                    res.ReturnValue = dynamicObjs;
                    tsservice.Complete();
                }

            });
            return res;
        }

        /// <summary>
        /// 删除客户
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        private ResponseInfo DeleteGuest(Context ctx, ContactInfo contactInfo)
        {
            // The callback only copies the id and number out; the lookup and delete run after
            // HandleToken returns. With id 0 and no number, GetGuestObject throws "Invalid
            // Params.", which Process reports as a general error.
            ResponseInfo respInfo = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            int guestId = 0;
            string guestNo = string.Empty;
            ContactExtension.HandleToken(contactInfo.PostData, (filter) =>
            {
                guestId = filter.GetValue<int>("FGuestId");
                guestNo = filter.GetValue<string>("FGuestNo");
            });

            // An id above zero wins over the number; the number is used only when the id is
            // missing or zero.
            DynamicObjectCollection dynamicObjs = GetGuestObject(ctx, guestId, guestNo);
            if (dynamicObjs.Count <= 0)
            {
                throw new CustomerException(MessageHelper.ERROR_GUESTNOTFOUND, "");//客户不存在或已删除。
            }

            DynamicObject guest = dynamicObjs[0];
            // Deletion is allowed only at document status "A" or "Z". Any other status is refused
            // with ERROR_INVALIDDOCUMENTSTATUS, including "C", the status AddGuest gives new
            // guests.
            if (guest["FDocumentStatus"].ToString() != "A" && guest["FDocumentStatus"].ToString() != "Z")
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDDOCUMENTSTATUS, "");//单据非保存或重新审核状态。
            }

            // FGuestId is the alias selectSql gives g.FID; the main row and its text rows are
            // removed by one batch inside the transaction.
            string strWhere = $@"/*dialect*/ 
								delete from T_CRM_GUEST where FID={guest["FGuestId"]};
								delete from T_CRM_GUEST_L where FID={guest["FGuestId"]};";
            using (KDTransactionScope tsservice = new KDTransactionScope(TransactionScopeOption.Required))
            {
                DBUtils.Execute(ctx, strWhere);
                tsservice.Complete();
            }
            respInfo.Result = true;
            respInfo.ReturnValue = "操作成功。";
            return respInfo;
        }

        /// <summary>
        /// 更新客户
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        private ResponseInfo UpdateGuest(Context ctx, ContactInfo contactInfo)
        {
            // Only fields that arrive non-empty are changed; missing ones keep their stored
            // values.
            ResponseInfo res = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            ContactExtension.HandleToken(contactInfo.PostData, (filter) =>
            {
                int guestId = filter.GetValue<int>("FGuestId");
                string name = filter.GetValue<string>("FName");
                string phoneNum = filter.GetValue<string>("FMobile");
                string bthday = filter.GetValue<string>("FBirthday");
                string description = filter.GetValue<string>("FDescription");
                // At least one of name, mobile, birthday or description must be non-empty. Gender
                // alone does not pass this check, even though it is applied below.
                if (guestId <= 0 || (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(phoneNum) && string.IsNullOrEmpty(bthday) && string.IsNullOrEmpty(description)))
                {
                    throw new Exception("参数错误");
                }

                // ExecuteScalar falls back to 0 when no row matches, so a missing guest yields 0
                // and ERROR_GUESTNOTFOUND.
                int existsId = DBUtils.ExecuteScalar<int>(ctx, $"/*dialect*/ select 1 from T_CRM_GUEST where FID={guestId};", 0);
                if (existsId <= 0)
                {
                    throw new CustomerException(MessageHelper.ERROR_GUESTNOTFOUND, "");
                }

                var sqlbuilder = new List<SqlObject>();

                #region update t_crm_guest
                List<string> refields = new List<string>();
                List<SqlParam> reparms = new List<SqlParam>();
                // A new mobile must pass CardCommon.IsValidPhoneFormat on the plain number and is
                // stored encrypted, as in AddGuest.
                if (!string.IsNullOrEmpty(phoneNum))
                {
                    if (!CardCommon.IsValidPhoneFormat(phoneNum))
                    {
                        throw new Exception("手机号码格式不正确！");
                    }
                    refields.Add(" FMOBILE=@FMOBILE ");
                    reparms.Add(new SqlParam("@FMOBILE", KDDbType.String, CRMPhoneEncrypt.Encrypt(phoneNum)));
                }

                // Two input keys are accepted with opposite codings: FGenderId uses 1 for male,
                // FGender uses 0 for male, and any other value means female. FGender is checked
                // second, so it wins when both are sent: FGenderId=1 with FGender=1 stores female.
                if (filter["FGenderId"] != null || filter["FGender"] != null)
                {
                    GuestGender gender = GuestGender.MALE;
                    if (filter["FGenderId"] != null)
                        gender = filter.GetValue<int>("FGenderId") == 1 ? GuestGender.MALE : GuestGender.FEMALE;
                    if (filter["FGender"] != null)
                        gender = filter.GetValue<int>("FGender") == 0 ? GuestGender.MALE : GuestGender.FEMALE;
                    string genderId = CardCommon.GetGenderId(gender);//前端传参 1：男 2：女
                    refields.Add(" FGENDERID=@FGENDERID ");
                    reparms.Add(new SqlParam("@FGENDERID", KDDbType.String, genderId));
                }

                // A birthday that fails DateTime.TryParse is skipped without an error. If "abc" is
                // the only field sent, nothing is left to update and the call ends with the
                // failure message below.
                DateTime birthday = DateTime.MinValue;
                if (!string.IsNullOrEmpty(bthday) && DateTime.TryParse(bthday, out birthday))
                {
                    refields.Add(" FBIRTHDAY=@FBIRTHDAY ");
                    reparms.Add(new SqlParam("@FBIRTHDAY", KDDbType.DateTime, birthday));
                }
                // Each SET fragment has its own named parameter, so the fragments can be joined in
                // any combination; the numeric id goes straight into the WHERE clause.
                if (refields.Count > 0)
                {
                    string field = string.Join(",", refields);
                    string upsql = $"update T_CRM_GUEST set {field} where FID={guestId}";

                    sqlbuilder.Add(new SqlObject(upsql, reparms));
                }
                #endregion

                #region update t_crm_guest_l

                // Name and description live in the text table, and the update touches every
                // T_CRM_GUEST_L row with this FID, whatever its locale.
                List<string> relfields = new List<string>();
                List<SqlParam> relparams = new List<SqlParam>();
                if (!string.IsNullOrEmpty(name))
                {
                    relfields.Add(" FNAME=@FNAME ");
                    relparams.Add(new SqlParam("@FNAME", KDDbType.String, name));
                }
                if (!string.IsNullOrEmpty(description))
                {
                    relfields.Add(" FDescription=@FDescription ");
                    relparams.Add(new SqlParam("@FDescription", KDDbType.String, description));
                }
                if (relfields.Count > 0)
                {
                    string upsqll = $"update T_CRM_GUEST_L set {string.Join(",", relfields)} where FID={guestId}";
                    sqlbuilder.Add(new SqlObject(upsqll, relparams));
                }

                #endregion

                // count holds what ExecuteBatch returns. When the batch is empty or that count is
                // 0, Result becomes false and the read-back rows are replaced by the failure
                // message.
                int count = 0;
                using (KDTransactionScope tsservice = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    count = DBUtils.ExecuteBatch(ctx, sqlbuilder);

                    // The read-back uses the shared selectSql inside the same transaction, so it
                    // reflects the updates just made.
                    DynamicObjectCollection dynamicObjects = DBUtils.ExecuteDynamicObject(ctx, selectSql + $" where g.FID={guestId};");
                    res.ReturnValue = dynamicObjects;

                    tsservice.Complete();
                }
                if (count > 0)
                {
                    res.Result = true;
                }
                else
                {
                    res.Result = false;
                    res.ReturnValue = "更新失败，请检查参数是否正确。";
                }
            });
            return res;
        }

        /// <summary>
        /// 获取客户列表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        private ResponseInfo GetGuest(Context ctx, ContactInfo contactInfo)
        {
            
            // Result starts true but is always reset from the row count below, so no match gives
            // Result false with an empty collection.
            ResponseInfo respInfo = new ResponseInfo() { Result = true, ReturnValue = string.Empty };
           

            long guestId = 0; string guestNo = string.Empty; string mobile = string.Empty;
            ContactExtension.HandleToken(contactInfo.PostData, (filter) =>
            {
                guestId = filter.GetValue<long>("FGuestId");
                guestNo = filter.GetValue<string>("FGuestNo");
                mobile = filter.GetValue<string>("FMobile");
            });
            // At least one of id, number or mobile is required. When several are given they are
            // combined with AND, so all must match the same guest.
            if (guestId <= 0 && string.IsNullOrEmpty(guestNo) && string.IsNullOrEmpty(mobile))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }

            string sqlstr = "where 1=1 ";
            List<SqlParam> sqlParams = new List<SqlParam>();
            if (guestId > 0)
            {
                sqlstr += $" and g.FID={guestId} ";
            }
            if (!string.IsNullOrEmpty(guestNo))
            {
                // An IN with a single parameter acts as an equality test on the number.
                sqlstr += " and g.FNumber in (@FGUESTNO) ";
                sqlParams.Add(new SqlParam("@FGUESTNO", KDDbType.String, guestNo));
            }
            if (!string.IsNullOrEmpty(mobile))
            {
                // Mobiles are not compared as plain text: the 11 characters starting at position
                // 10 of the stored value are compared with CRMPhoneEncrypt.Encrypt(mobile, false).
                // A stored mobile that does not hold that form at that position cannot be found
                // this way.
                sqlstr += " and substring(G.FMOBILE, 10, 11) in (@FMOBILE) ";
                sqlParams.Add(new SqlParam("@FMOBILE", KDDbType.String, CRMPhoneEncrypt.Encrypt(mobile, false)));
            }
            

            // selectSql ends after its joins, so the appended filter must begin with "where";
            // "where 1=1" lets each condition above be added with "and".
            DynamicObjectCollection dynamicObjs = DBUtils.ExecuteDynamicObject(ctx, selectSql + sqlstr, null, null, CommandType.Text, sqlParams.ToArray());
            respInfo.Result = dynamicObjs.Count > 0;
            respInfo.ReturnValue = dynamicObjs;
          
            return respInfo;
        }


        private DynamicObjectCollection GetGuestObject(Context ctx, int fId, string fNumber = "")
        {
            if (fId <= 0 && string.IsNullOrEmpty(fNumber))
            {
                throw new Exception("Invalid Params.");
            }

            string sqlwhere = " where 1=1 ";
            sqlwhere += fId > 0 ? $" and g.FID={fId} " : " and g.FNUMBER in (@FNUMBER)";
            SqlParam[] sqlParams = fId > 0 ? new SqlParam[0] : new SqlParam[] { new SqlParam("@FNUMBER", KDDbType.String, fNumber) };

      
            return DBUtils.ExecuteDynamicObject(ctx, selectSql + sqlwhere, null, null, CommandType.Text, sqlParams);
        }

        #region CY
        /// <summary>
        /// Shared columns and joins for guest reads, with no WHERE; callers append one. Left joins
        /// keep a guest whose text, org, level or group row is missing, and isnull supplies '' or 0
        /// instead, or 1900/1/1 for a birthday. FGenderId maps one specific stored id to 0 and
        /// every other value, null included, to 1. A 20-character FMOBILE has characters 10 to 20
        /// passed through dbo.cloudde; other lengths are returned as stored.
        /// </summary>
        private static string selectSql = @"/*dialect*/ SELECT  FCreateOrgId, orgl.FNAME FCreateOrgName
										  ,g.FID FGuestId
										  , FNUMBER FGuestNo
										  , gl.FNAME FGuestName, gl.FDescription
										  , case FGENDERID when 'eb28b65afd62405299f061c9173a81de' then 0 else 1 end FGenderId
										  , case LEN(FMOBILE) when 20 then dbo.cloudde(SUBSTRING(FMOBILE, 10, 11)) else FMOBILE end FMobile 
										  , isnull(FBIRTHDAY , '1900/1/1') FBirthDay
										  , FIsMember 
										  , FIsAgreementCust 
										  , FLEVELID FGuestLevel
										  , isnull(al.FDATAVALUE,'') FGuestLevelName
										  , isnull(FGuestGroup ,0) FGuestGroup
										  , isnull(ugl.FNAME, '') FGuestGroupName     
										  , FDocumentStatus     
										  , FForbidStatus
										  , isnull((select count(1) from T_CRM_GUESTCARD where FGUESTID=g.FID), 0) FGuestCardSum    
										  , (select COUNT(1) from T_CRM_Coupon where FIsOutDated=0 and FUSESTATUS='A' and FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' and FGuestID > 0 and FGuestID=g.FID) as FCouponSum 
									  FROM  T_CRM_GUEST g
									  left join T_CRM_GUEST_L gl on gl.FID = g.FID and gl.FLOCALEID = 2052
									  left join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID=g.FCREATEORGID and orgl.FLOCALEID=2052
									  left join T_BAS_ASSISTANTDATAENTRY_L al on al.FENTRYID = g.FLEVELID and al.FLOCALEID=2052
									  left join T_SEC_USERGROUP_L ugl on ugl.FID = g.FGUESTGROUP and ugl.FLOCALEID=2052 ";
        /// <summary>
        /// 查询地址的动态数据
        /// </summary>
        private DynamicObjectCollection GetAddressDynamicObjects(Context ctx, string whereStr, params SqlParam[] sqlParams)
        {
            // Returns one row per guest-address link, because the inner join drops guests with no
            // links. The carry address is joined only at document status 'C', so a link to an
            // address in any other status still returns a row with empty address columns. Region,
            // city and county ids become text through the logistics area table, defaulting to ''.
            // The query ends in "where 1=1", so whereStr must start with "and".
            string query = string.Format(@"/*dialect*/select 
								g.FNUMBER FGuestNo, ga.FAddrDefault,
								ec.FNUMBER FAddrNo, ec.FContact, ec.FTele,ec.FCode
								, ec.FRegionId, ISNULL(el1.FDATAVALUE,'') FRegionStr
								, ec.FCityId, ISNULL(EL2.FDATAVALUE,'') FCityStr
								, ec.FCountyId, ISNULL(EL3.FDATAVALUE,'') FCountyStr
								, ec.FDetailAddress
								from T_CRM_GUEST g 
								inner join T_CRM_GUESTADDRESS ga on ga.FID = g.FID
								left join T_ECC_CARRYADDRESS ec on ec.FID = ga.FBASEADDRESS and ec.FDOCUMENTSTATUS='C'
								left join T_ECC_LOGISTICSAREADETAIL_L EL1 on EL1.FDETAILID = ec.FREGIONID
								left join T_ECC_LOGISTICSAREADETAIL_L EL2 on EL2.FDETAILID = ec.FCITYID
								left join T_ECC_LOGISTICSAREADETAIL_L EL3 on EL3.FDETAILID = ec.FCOUNTYID
								where 1=1 ");
            return DBUtils.ExecuteDynamicObject(ctx, query + whereStr, null, null, CommandType.Text, sqlParams);
        }

        /// <summary>
        /// 得到客户地址
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo GetAddress(Context ctx, ContactInfo contactInfo)
        {
            // Lists every address link of the guest with the given number; Result is false when
            // none are found.
            ResponseInfo respInfo = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            string guestNo = string.Empty;
            ContactExtension.HandleToken(contactInfo.PostData, (filter) =>
            {
                guestNo = filter.GetValue<string>("FGuestNo");
            });
            if (string.IsNullOrEmpty(guestNo))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "客户编码不能为空。");//必填参数为空。
            }
            DynamicObjectCollection dynamicObjs = GetAddressDynamicObjects(ctx, " and g.FNUMBER in (@FGUESTNO)", new SqlParam("@FGUESTNO", KDDbType.String, guestNo));
            respInfo.Result = dynamicObjs.Count > 0;
            respInfo.ReturnValue = dynamicObjs;
            return respInfo;
        }
        /// <summary>
        /// 添加客户地址
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo AddAddress(Context ctx, ContactInfo contactInfo)
        {
            // Creates a carry address and links it to the guest. The address row and the link are
            // written in one transaction, and the new address is then read back by its id.
            ResponseInfo res = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            ContactExtension.HandleToken(contactInfo.PostData, (filter) =>
            {
                string guestNo = filter.GetValue<string>("FGuestNo");
                uint addressDefault = filter.GetValue<uint>("FAddrDefault");
                string addressNo = filter.GetValue<string>("FAddrNo");
                string contact = filter.GetValue<string>("FContact");
                string tele = filter.GetValue<string>("FTele");
                string code = filter.GetValue<string>("FCode");
                int regionId = filter.GetValue<int>("FRegionId");
                int cityId = filter.GetValue<int>("FCityId");
                int countyId = filter.GetValue<int>("FCountyId");
                string detailAddress = filter.GetValue<string>("FDetailAddress");
                // Guest number, address number, contact and phone are required; region, city,
                // county, postal code and detail address are not checked.
                if (string.IsNullOrEmpty(guestNo) || string.IsNullOrEmpty(addressNo) || string.IsNullOrEmpty(contact) || string.IsNullOrEmpty(tele))
                {
                    throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "客户编码、地址编码、联系人、手机号不能为空。");//必填参数为空。
                }
                string queryGuestSQL = "/*dialect*/select FID from T_CRM_GUEST where FNUMBER in (@FGUESTNO)";
                int guestId = DBUtils.ExecuteScalar<int>(ctx, queryGuestSQL, 0, new SqlParam("@FGUESTNO", KDDbType.String, guestNo));
                if (guestId <= 0)
                {
                    throw new CustomerException(MessageHelper.ERROR_GUESTNOTFOUND, "");//客户不存在或已删除。
                }

                // The address number is checked against all of T_ECC_CARRYADDRESS, not only this
                // guest's addresses, so a number used by any guest is rejected.
                if (IsAddressExisted(ctx, addressNo))
                {
                    throw new Exception($"当前地址编码'{addressNo}'已存在。");
                }
                if (!CRMCommonHelper.IsValidPhoneFormat(tele))
                {
                    throw new Exception($"手机号'{tele}'格式不正确。");
                }
                #region build sql
                List<SqlObject> sqlbuilder = new List<SqlObject>();
                // The address is inserted with address type 2, country 1, forbid status 'A' and
                // document status 'C', and the database clock supplies the create and modify times
                // through getdate(). Status 'C' is what GetAddressDynamicObjects needs in order to
                // show the address.
                string strInsertAddress = $@"/*dialect*/
							INSERT INTO  T_ECC_CARRYADDRESS 
									   ( FID 
									   , FADDRESSTYPE 
									   , FCONTACT 
									   , FTELE 
									   , FCOUNTRYID 
									   , FREGIONID 
									   , FCITYID 
									   , FCOUNTYID 
									   , FCODE 
									   , FDETAILADDRESS 
									   , FFORBIDSTATUS 
									   , FCREATORID 
									   , FCREATEDATE 
									   , FMODIFIERID 
									   , FMODIFYDATE 
									   , FDOCUMENTSTATUS 
									   , FNUMBER )
								VALUES
									   (@FID 
									   ,2 
									   ,@FCONTACT 
									   ,@FTELE 
									   ,1 
									   ,@FREGIONID 
									   ,@FCITYID 
									   ,@FCOUNTYID 
									   ,@FCODE 
									   ,@FDETAILADDRESS 
									   ,'A' 
									   ,@FCREATORID 
									   ,getdate() 
									   ,@FCREATORID 
									   ,getdate()
									   ,'C'
									   ,@FNUMBER
									   );
						";
                // The address id comes from the T_BAS_ITEM sequence, the same sequence AddGuest
                // uses for guest ids, and is reused as FBASEADDRESS in the link row.
                int[] ids = DBServiceHelper.GetSequenceInt32(ctx, "T_BAS_ITEM", 1).ToArray();
                List<SqlParam> insertAddressParams = new List<SqlParam>()
                    {
                        new SqlParam("@FID", KDDbType.Int32, ids[0]),
                        new SqlParam("@FCONTACT", KDDbType.String, contact),
                        new SqlParam("@FTELE",KDDbType.String, tele),
                        new SqlParam("@FREGIONID",KDDbType.Int32, regionId),
                        new SqlParam("@FCITYID",KDDbType.Int32,cityId),
                        new SqlParam("@FCOUNTYID",KDDbType.Int32,countyId),
                        new SqlParam("@FCREATORID",KDDbType.Int64, ctx.UserId),
                        new SqlParam("@FCODE",KDDbType.String,code),
                        new SqlParam("@FDETAILADDRESS",KDDbType.String, detailAddress),
                        new SqlParam("@FNUMBER", KDDbType.String, addressNo)
                    };
                sqlbuilder.Add(new SqlObject(strInsertAddress, insertAddressParams));

                // When the new address is to be the default, every existing link of the guest is
                // reset to '0' first. This reset is queued before the link insert, so it does not
                // clear the new '1', and any value other than 1 skips it.
                if (addressDefault == 1)
                {
                    string updateDefault = $"/*dialect*/update T_CRM_GUESTADDRESS set FADDRDEFAULT='0'  where FID={guestId}";
                    sqlbuilder.Add(new SqlObject(updateDefault, new List<SqlParam>()));
                }

                int[] entryIds = DBServiceHelper.GetSequenceInt32(ctx, "T_CRM_GUESTADDRESS", 1).ToArray();
                // FAddrDefault is written as the text of the number received, so 1 gives '1' and 0
                // gives '0'; guestId, the entry id and the address id are integers placed directly
                // into the SQL.
                string strGa = $@"/*dialect*/insert into T_CRM_GUESTADDRESS(FID, FEntryId, FAddrDefault, FBASEADDRESS)
										values({guestId}, {entryIds[0]}, '{addressDefault}', {ids[0]});";
                sqlbuilder.Add(new SqlObject(strGa, new List<SqlParam>()));
                #endregion
                using (KDTransactionScope tsservice = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    DBUtils.ExecuteBatch(ctx, sqlbuilder);
                    tsservice.Complete();
                }
                // The read-back runs after the transaction has completed and filters on the new
                // address id.
                DynamicObjectCollection dynamicObjs = GetAddressDynamicObjects(ctx, $" and ec.FID = {ids[0]}");
                res.Result = dynamicObjs.Count > 0;
                res.ReturnValue = dynamicObjs;
            });
            return res;
        }

        /// <summary>
        /// 修改客户地址
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo ModifyAddress(Context ctx, ContactInfo contactInfo)
        {
            // Updates an address the guest already owns and then sets its default flag. The guest,
            // the phone format and the ownership are all checked before any write.
            ResponseInfo res = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            ContactExtension.HandleToken(contactInfo.PostData, (filter) =>
            {
                string guestNo = filter.GetValue<string>("FGuestNo");
                uint addressDefault = filter.GetValue<uint>("FAddrDefault");
                string addressNo = filter.GetValue<string>("FAddrNo");
                string contact = filter.GetValue<string>("FContact");
                string tele = filter.GetValue<string>("FTele");
                string code = filter.GetValue<string>("FCode");
                int regionId = filter.GetValue<int>("FRegionId");
                int cityId = filter.GetValue<int>("FCityId");
                int countyId = filter.GetValue<int>("FCountyId");
                string detailAddress = filter.GetValue<string>("FDetailAddress");
                if (string.IsNullOrEmpty(guestNo) || string.IsNullOrEmpty(addressNo) || string.IsNullOrEmpty(contact) || string.IsNullOrEmpty(tele))
                {
                    throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "客户编码、地址编码、联系人、手机号不能为空。");//必填参数为空。
                }
                string queryGuestSQL = "/*dialect*/select FID from T_CRM_GUEST where FNUMBER in (@FGUESTNO)";
                int guestId = DBUtils.ExecuteScalar<int>(ctx, queryGuestSQL, 0, new SqlParam("@FGUESTNO", KDDbType.String, guestNo));
                if (guestId <= 0)
                {
                    throw new CustomerException(MessageHelper.ERROR_GUESTNOTFOUND, "");//客户不存在或已删除。
                }

                if (!CRMCommonHelper.IsValidPhoneFormat(tele))
                {
                    throw new Exception($"手机号'{tele}'格式不正确。");
                }

                // The address number must belong to a carry address linked to this guest, or the
                // update is refused; the number itself is only used to find the row and is never
                // changed.
                string queryAddressSQL = "/*dialect*/select 1 from T_CRM_GUESTADDRESS ga inner join T_ECC_CARRYADDRESS ec on ec.FID = ga.FBASEADDRESS where ga.FID=@FGUESTID and ec.FNUMBER in (@FNUMBER)";
                if (DBUtils.ExecuteScalar<int>(ctx, queryAddressSQL, 0, new SqlParam("@FGUESTID", KDDbType.Int32, guestId), new SqlParam("@FNUMBER", KDDbType.String, addressNo)) <= 0)
                {
                    throw new Exception($"当前客户不存在地址编码'{addressNo}'。");
                }

                #region build sql
                List<SqlObject> sqlbuilder = new List<SqlObject>();
                // The row is found by address number, which the check above ties to this guest.
                string strInsertAddress = $@"/*dialect*/
							update  T_ECC_CARRYADDRESS set					  
									    FCONTACT=@FCONTACT
									   , FTELE=@FTELE					  
									   , FREGIONID=@FREGIONID 
									   , FCITYID=@FCITYID
									   , FCOUNTYID=@FCOUNTYID
									   , FCODE=@FCODE
									   , FDETAILADDRESS=@FDETAILADDRESS					   
									   , FMODIFYDATE=getdate()
                                       where  FNUMBER=@FNUMBER ;
						";
                // Every address field is overwritten, so a field left out of the request is
                // written with whatever GetValue returned for it instead of being kept.
                List<SqlParam> sqlparams = new List<SqlParam>()
                    {
                        new SqlParam("@FCONTACT", KDDbType.String, contact),
                        new SqlParam("@FTELE",KDDbType.String, tele),
                        new SqlParam("@FREGIONID",KDDbType.Int32, regionId),
                        new SqlParam("@FCITYID",KDDbType.Int32,cityId),
                        new SqlParam("@FCOUNTYID",KDDbType.Int32,countyId),
                        new SqlParam("@FCODE",KDDbType.String,code),
                        new SqlParam("@FDETAILADDRESS",KDDbType.String, detailAddress),
                        new SqlParam("@FNUMBER",KDDbType.String, addressNo)
                    };
                sqlbuilder.Add(new SqlObject(strInsertAddress, sqlparams));

                // With default 1, all of the guest's links are reset to '0' and then the link for
                // this address is set to '1', in that order within the batch, leaving it the only
                // default. Any other value sets only this address's link to '0'. Each statement
                // looks up the address id again by number into a local variable.
                if (addressDefault == 1)
                {
                    string updateDefault = $"/*dialect*/update T_CRM_GUESTADDRESS set FADDRDEFAULT='0'  where FID={guestId}";
                    sqlbuilder.Add(new SqlObject(updateDefault, new List<SqlParam>()));

                    string defaulta = $@"/*dialect*/declare  @FBASEADDRESS int;
select @FBASEADDRESS=FID from T_ECC_CARRYADDRESS where FNUMBER=@FNUMBER ;
update T_CRM_GUESTADDRESS set FADDRDEFAULT='1' where FBASEADDRESS=@FBASEADDRESS;";
                    sqlbuilder.Add(new SqlObject(defaulta, new List<SqlParam>() { new SqlParam("@FNUMBER", KDDbType.String, addressNo) }));
                }
                else
                {
                    string defaultb = $@"/*dialect*/declare  @FBASEADDRESS int;
select @FBASEADDRESS=FID from T_ECC_CARRYADDRESS where FNUMBER=@FNUMBER ;
update T_CRM_GUESTADDRESS set FADDRDEFAULT='0' where FBASEADDRESS=@FBASEADDRESS;";
                    sqlbuilder.Add(new SqlObject(defaultb, new List<SqlParam>() { new SqlParam("@FNUMBER", KDDbType.String, addressNo) }));
                }

                #endregion
                // The field update and the default changes commit together; the read-back after
                // the scope finds the address by its number.
                using (KDTransactionScope tsservice = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    DBUtils.ExecuteBatch(ctx, sqlbuilder);
                    tsservice.Complete();
                }
                DynamicObjectCollection dynamicObjs = GetAddressDynamicObjects(ctx, " and ec.FNUMBER = @FNUMBER", new SqlParam("@FNUMBER", KDDbType.String, addressNo));
                res.Result = dynamicObjs.Count > 0;
                res.ReturnValue = dynamicObjs;
            });
            return res;
        }

        /// <summary>
        /// Removes only the link between guest and address; the T_ECC_CARRYADDRESS row stays, so
        /// IsAddressExisted still finds its number and AddAddress rejects that number. Result is
        /// true when Execute reports more than 0 affected rows, and ReturnValue stays empty.
        /// </summary>
        private ResponseInfo DeleteAddress(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo respInfo = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            int guestId = 0; string FAddrNo = string.Empty;
            ContactExtension.HandleToken(contactInfo.PostData, (filter) =>
            {
                guestId = filter.GetValue<int>("FGuestId");
                FAddrNo =filter.GetValue<string>("FAddrNo");
            });
            if (guestId<=0 || string.IsNullOrEmpty(FAddrNo))
            {
                throw new Exception("参数错误!");
            }
            // The address id is looked up by number into @addressId. If the number is unknown the
            // variable stays null and the delete matches no row.
            string strSQL = $@"/*dialect*/declare @addressId int;
 select @addressId=fid from T_ECC_CARRYADDRESS where FNUMBER=@FADDRNO;
 delete from T_CRM_GUESTADDRESS  where FID={ guestId} and FBASEADDRESS=@addressId";

            respInfo.Result = DBUtils.Execute(ctx, strSQL, new List<SqlParam>() { new SqlParam("@FADDRNO", KDDbType.String, FAddrNo) }) > 0;

            return respInfo;
        }

        /// <summary>
        /// 验证客户地址是否存在
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="addrNo"></param>
        /// <returns></returns>
        private bool IsAddressExisted(Context ctx, string addrNo)
        {
            // Checks the number across all carry addresses, whatever their guest or status;
            // ExecuteScalar returns the fallback 0 when no row exists.
            string sqlStr = "/*dialect*/select 1 from T_ECC_CARRYADDRESS where FNUMBER in (@FNUMBER)";
            int result = DBUtils.ExecuteScalar<int>(ctx, sqlStr, 0, new SqlParam("@FNUMBER", KDDbType.String, addrNo));
            return result > 0;
        }
        #endregion
    }
}
