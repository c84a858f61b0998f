/*
 * Turns store reservation orders into downstream records and answers POS queries about them. From
 * a reservation DynamicObject it builds and re-posts a food sales estimate bill, and it creates or
 * updates a CRM guest through a save, submit and audit chain. It also checks that booked rooms are
 * free within the order's shop period and posts a template message to the CRM service. Process
 * routes contact calls by action name to handlers that read filters from the posted token and
 * query reservation, room, shop period and shop attribute tables. The class keeps no state between
 * calls; each method reads what it needs through the passed Context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.TALNOVEL.App.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.TALNOVEL.Contracts;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// Holds no fields, so one instance can serve calls made with different contexts.
    /// </summary>
    public class ReservationOrderService : IReservationOrderService
    {
        /// <summary>
        /// Returns SuccessStatus false with Name and Message filled for each rejection, and true
        /// only after the estimate bill has been written. The checks run in order: the order type
        /// must be "B", the meal date must not be before today, and the banquet food entry must be
        /// non-empty. Any exception after that point, including one from a lookup, is caught and
        /// reported through the same result.
        /// </summary>
        public OperateResult CreateMDSPXSYG(Context ctx, DynamicObject dynamicObject)
        {
            Logger.Info("CreateMDSPXSYG", "begin");
            OperateResult result = new OperateResult()
            {
                PKValue = "CreateMDSPXSYG",
                SuccessStatus = false

            };
            if (dynamicObject["OrderType"].ToString() != "B")
            {
                result.Name = "无法生成【门店食品销售预估】";
                result.Message = string.Format("当前门店预订单【{0}】不是酒席类型！", dynamicObject["BillNo"]);
                Logger.Info("CreateMDSPXSYG", result.Message);
                return result;
            }
            DateTime mealDate = Convert.ToDateTime(dynamicObject["MealDate"]);
            // Compare is above zero only when today is strictly later than the meal day, so an
            // order for today still passes; the time of day is dropped on both sides.
            if (DateTime.Compare(DateTime.Now.Date, mealDate.Date) > 0)
            {
                result.Name = "无法生成【门店食品销售预估】";
                result.Message = string.Format("当前门店预订单【{0}】就餐日期小于当天日期！", dynamicObject["BillNo"]);
                Logger.Info("CreateMDSPXSYG", result.Message);
                return result;
            }
            EsimateFoodSalePlanService service = new EsimateFoodSalePlanService();
            int fid = Convert.ToInt32(dynamicObject["Id"]);
            // The estimate's POS bill id is the order id shifted by this offset, so order 42 gives
            // 1000000042. The same id is used below to find an estimate made earlier from this
            // order. The int sum is unchecked by default, so an order id above 1147483647 wraps to
            // a negative value.
            int increaseNum = 1000000000;
            int orgid = Convert.ToInt32(dynamicObject["FOrgId_Id"]);
            var eplan = new EsimateFoodSalePlan();
            eplan.Entity = new List<EsimateFoodSalePlanItem>();
            eplan.DocumentType = 1;
            eplan.FexstDate = mealDate;
            eplan.FPosBillID = increaseNum + fid;
            try
            {
                eplan.Name = dynamicObject["FeastName"]== null ? "" : dynamicObject["FeastName"].ToString();
                eplan.OrgId = orgid;
                eplan.Remark = dynamicObject["FDescription"] == null ? "" : dynamicObject["FDescription"].ToString();
                eplan.UserId = Convert.ToInt32(dynamicObject["FCreatorId_Id"]);
                var foods = dynamicObject["JALMEREN_ReserveFeastFood"] as DynamicObjectCollection;
                // A null collection throws here and ends in the catch block below; an empty one is
                // reported as having no banquet food lines.
                if (!foods.Any())
                {
                    result.Name = "无法生成【门店食品销售预估】";
                    result.Message = string.Format("当前门店预订单【{0}】没有酒席套餐明细！", dynamicObject["BillNo"]);
                    Logger.Info("CreateMDSPXSYG", result.Message);
                    return result;
                }
                foreach (var item in foods)
                {
                    var foodDyn = item["FoodID"] as DynamicObject;
                   // Each banquet food line becomes one estimate item. Its department comes from
                   // the food's kind through GetFoodDeptID, which yields 0 when the kind has no
                   // row, and its amount and quantity are copied as decimals.
                   var entry = new EsimateFoodSalePlanItem()
                    {
                        EntityDEPARTMENTId = GetFoodDeptID(ctx,foodDyn["FKindNo_Id"].ToString()),
                        EntityOrgId = orgid,
                        EstimateSaleAMT = Convert.ToDecimal(item["FFoodAmt"]),
                        EstimateSaleQTY = Convert.ToDecimal(item["FFoodQty"]),
                        FoodId = Convert.ToInt32(item["FoodID_Id"]),
                    };
                    eplan.Entity.Add(entry);
                }
                // The metadata of form DE_MDYGSPXLFA is loaded so its BusinessInfo can be handed
                // to UnAuditDelete.
                FormMetadata formMetadata = MetaDataServiceHelper.Load(ctx, "DE_MDYGSPXLFA", true) as FormMetadata;
                BusinessInfo businessInfo = formMetadata.BusinessInfo;
                // Finds estimates produced earlier from this order in the same org by their
                // FPosBillID, so a repeated call replaces the estimate instead of adding a second
                // one.
                string sqlQuery = $"SELECT * FROM T_DE_EstimateFoodSalePlan WHERE FPosBillID={eplan.FPosBillID} AND  FORGID= {eplan.OrgId}";
                var existDynamic = DBUtils.ExecuteDynamicObject(ctx, sqlQuery, null, null, System.Data.CommandType.Text, new SqlParam[0]);
                // Starts as a failure; whichever branch runs below replaces it with the outcome of
                // its last service call, and its ReturnValue carries the failure text.
                ResponseInfo responseInfo = new ResponseInfo() { Result =false};
                if (existDynamic.Count > 0)
                {
                    // The delete and the re-add share one transaction scope that is completed only
                    // when both succeed, so a failed add does not commit the removal of the old
                    // estimate.
                    using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.Required))
                    {
                        responseInfo = service.UnAuditDelete(ctx, existDynamic,businessInfo);
                        if (responseInfo.Result)
                        {
                            responseInfo = service.AddNewBills(ctx, eplan);
                        }
                        if (responseInfo.Result)
                        {
                            transactionScope.Complete();
                        }
                    }
                }
                else
                {
                    using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.Required))
                    {
                        responseInfo = service.AddNewBills(ctx, eplan);
                        if (responseInfo.Result)
                        {
                            transactionScope.Complete();
                        }
                    }
                }

                if (!responseInfo.Result)
                {
                    result.Name = "生成【门店食品销售预估】失败";
                    result.Message = responseInfo.ReturnValue.ToString();
                    Logger.Info("CreateMDSPXSYG", result.Message);
                    return result;
                }
            }
            catch (Exception ex)
            {
                result.Name = "生成【门店食品销售预估】异常";
                result.Message = ex.Message;
                Logger.Error("CreateMDSPXSYG", ex.Message, ex);
                return result;
            }
            result.SuccessStatus = true;
            return result;
        }
        /// <summary>
        /// Validates the phone, then looks the guest up by phone. An existing guest (id above 0) is
        /// updated; otherwise a new guest is created with Encrypt(phone, true) as its mobile.
        /// Exceptions thrown by the update or the create, including the ones they raise when the
        /// save chain fails, are caught and turned into a failed result.
        /// </summary>
        public OperateResult CreateOrUpdateCRMGuest(Context ctx, DynamicObject dynamicObject)
        {
            Logger.Info("CreateOrUpdateCRMGuest", "begin");
            OperateResult result = new OperateResult()
            {
                PKValue = "CreateMDSPXSYG",
                SuccessStatus = false
            };
            #region 手机号校验
            // The phone is read with ToString before the try block, so an exception at this point
            // is not turned into a result.
            string phone = dynamicObject["PhoneNo"].ToString();
            if (!CRMCommonHelper.IsValidPhoneFormat(phone))
            {
                Logger.Info("门店预定单创建客户（餐饮）", string.Format("客户联系电话“{0}”格式不正确！", phone));
                result.Name = "无法创建【客户（餐饮）】";
                result.Message = string.Format("客户联系电话“{0}”格式不正确！",phone);
                return result;
            }
            #endregion
            try
            {
                Logger.Info("CreateOrUpdateCRMGuest", "-1");
                string encryptPhone = CRMPhoneEncrypt.Encrypt(phone, false);
                // The plain phone is passed here; GetGuestFidByPhone applies its own encryption.
                long fid = GetGuestFidByPhone(ctx, phone);
                Logger.Info("CreateOrUpdateCRMGuest", "-2");
                if (fid > 0)
                {
                    UpdateCRMGuest(ctx, fid, dynamicObject);
                }
                else
                {
                    CreateCRMGuest(ctx, fid, dynamicObject,CRMPhoneEncrypt.Encrypt(phone,true));
                }
                result.SuccessStatus = true;
            }
            catch (Exception ex)
            {
                Logger.Error("CreateOrUpdateCRMGuest", ex.Message, ex);
                result.Name = "创建【客户（餐饮）】失败";
                result.Message = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// Returns 0 for a blank phone or when no guest matches, since 0L is the scalar default.
        /// The stored FMOBILE is compared, starting at character 10 and running 11 characters,
        /// against Encrypt(phone, false), so the match depends on that encrypted form sitting at
        /// that position. With several matches only one FID comes back.
        /// </summary>
        public long GetGuestFidByPhone(Context ctx, string phone)
        {
            if (string.IsNullOrWhiteSpace(phone)) return 0;
            string sql = "/*dialect*/ select FID from T_CRM_GUEST where substring(FMOBILE, 10, 11) in (@phone) ";
            return DBUtils.ExecuteScalar<long>(ctx, sql, 0L, new SqlParam("@phone", KDDbType.String, CRMPhoneEncrypt.Encrypt(phone,false)));
        }
        /// <summary>
        /// Loads the guest by id and merges the order into it without removing anything. It adds a
        /// guest type entry, hobby entries from the comma-separated description, and, for order
        /// type "B", memorial entries from the feast type's anniversaries. Each addition is checked
        /// against the guest's current entries first. The guest is then un-audited, run through
        /// SaveSubmitAudit, and an exception carrying the chain's message is thrown when that
        /// fails.
        /// </summary>
        private void UpdateCRMGuest(Context ctx, long fid, DynamicObject reserveOrder)
        {
            object[] updatePks = new object[] { fid.ToString() };
            FormMetadata guestMeta = MetaDataServiceHelper.GetFormMetaData(ctx, "CRM_GUEST");
            DynamicObject[] guestObjs = BusinessDataServiceHelper.Load(ctx, updatePks, guestMeta.BusinessInfo.GetDynamicObjectType());

            var list = new List<DynamicObject>();
            var assistantData = GetAssistantData(ctx);
            foreach (var guestObj in guestObjs)
            {
                // Order type "A" maps to one guest type id and every other type to the other. The
                // id is added only if no guest type entry already carries it.
                string guestTypeString = reserveOrder["OrderType"].ToString() == "A" ? "5eba71a00d947e" : "5eba71e00d9480";
                var guestTypeDynCol = guestObj["CRM_GUESTTYPEENTRY"] as DynamicObjectCollection;
                if (guestTypeDynCol.All(x => x["FGuestTypeId_Id"].ToString() != guestTypeString))
                {
                    var guestTypeObj = new DynamicObject(guestTypeDynCol.DynamicCollectionItemPropertyType);
                    guestTypeObj["FGuestTypeId_Id"] = guestTypeString;
                    guestTypeDynCol.Add(guestTypeObj);
                }

                var hobbyDynCol = guestObj["CRM_HOBBYENTRY"] as DynamicObjectCollection;
                // Convert.ToString turns a null description into "", which still yields one token.
                // Tokens are compared as they stand, with no trimming, so "a, b" produces the
                // token " b".
                var descriptions = Convert.ToString(reserveOrder["FDescription"]).Split(',');
                foreach (var description in descriptions)
                {
                    // A token counts as present when an existing hobby entry's referenced data has
                    // the same FDATAVALUE; entries whose reference is not loaded never match.
                    if (!hobbyDynCol.Any(x =>
                    {
                        var enumObj = x["HobbyTypeId"] as DynamicObject;
                        if (enumObj == null)
                            return false;

                        return enumObj["FDATAVALUE"].ToString() == description;
                    }))
                    {
                        // Only the first ConsumePreferenceType row whose localized value equals
                        // the token is used; a token without a matching row adds nothing.
                        foreach (DataRow row in assistantData.Rows)
                        {
                            if (row["FNUMBER"].ToString() == "ConsumePreferenceType" && row["FDATAVALUE"].ToString() == description)
                            {
                                var hobbyObj = new DynamicObject(hobbyDynCol.DynamicCollectionItemPropertyType);
                                hobbyObj["HobbyTypeId_Id"] = row["FENTRYID"].ToString();
                                hobbyDynCol.Add(hobbyObj);
                                break;
                            }
                        }
                    }
                }
                var memorialDynCol = guestObj["CRM_GUESTMEMORIALENTRY"] as DynamicObjectCollection;
                // Anniversaries are compared by id, so one the guest already has keeps its old
                // date, while new ones take the meal date as text.
                if (reserveOrder["OrderType"].ToString() == "B" && reserveOrder["FFeastTypeID"] != null)
                {
                    var feastTypeObj = reserveOrder["FFeastTypeID"] as DynamicObject;
                    foreach (var anniObj in feastTypeObj["Anniversary"] as DynamicObjectCollection)
                    {
                        if (!memorialDynCol.Any(x => x["MemorialId_Id"].ToString() == anniObj["Anniversary_Id"].ToString()))
                        {
                            var memorialObj = new DynamicObject(memorialDynCol.DynamicCollectionItemPropertyType);
                            memorialObj["MemorialId_Id"] = anniObj["Anniversary_Id"];
                            memorialObj["MemorialDate"] = reserveOrder["MealDate"].ToString();
                            memorialDynCol.Add(memorialObj);
                        }
                    }
                }
                list.Add(guestObj);
            }
            // The loaded guests are un-audited before the save, submit and audit chain audits them
            // again.
            BusinessDataServiceHelper.UnAudit(ctx, guestMeta.BusinessInfo, guestObjs, OperateOption.Create());
            var res = SaveSubmitAudit(ctx, list, guestMeta.BusinessInfo);
            Logger.Info("UpdateCRMGuest.SaveSubmitAudit", res.ReturnValue.ToString());
            if (!res.Result)
            {
                throw new Exception(res.ReturnValue.ToString());
            }
        }
        /// <summary>
        /// Builds a new guest from the order and passes it through SaveSubmitAudit, throwing with
        /// the chain's message on failure. The guest number comes from the bill-number service, the
        /// level from GetCRMGuestLevel for the order's org, and the mobile is the encrypted phone
        /// passed in. Entries are filled as in UpdateCRMGuest but without the presence checks, so a
        /// description such as "a,a" with a matching preference adds two hobby rows.
        /// </summary>
        private void CreateCRMGuest(Context ctx, long fid, DynamicObject reserveOrder,string encryptPhone)
        {
            FormMetadata meta = MetaDataServiceHelper.Load(ctx, "CRM_GUEST", true) as FormMetadata;
            BusinessInfo businessInfo = meta.BusinessInfo;

            var list = new List<DynamicObject>();
            DynamicObject obj = new DynamicObject(businessInfo.GetDynamicObjectType());
            // Requests one new guest number, and the first element of the returned list is used.
            var serviceArgsBillNo = new CommonService().GetBillNo(ctx, "CRM_GUEST", 1, null);
            obj["Name"] = reserveOrder["CustomerName"];
            obj["GuestNo"] = serviceArgsBillNo[0].BillNo;
            obj["CreateOrgId_Id"] = reserveOrder["FOrgId_Id"];
            obj["UseOrgId_Id"] = reserveOrder["FOrgId_Id"];
            obj["LevelID_Id"] = GetCRMGuestLevel(ctx, Convert.ToInt32(obj["UseOrgId_Id"].ToString()));
            obj["Mobile"] = encryptPhone;
            obj["IsMember"] = true;
            obj["BusnissStaffId_Id"] = 0;
            obj["ForbidStatus"] = "A";
            // Gender "0" and "1" each map to a fixed id; any other value sets an empty string.
            obj["GenderID_Id"] = reserveOrder["Gender"].ToString() == "0" ? "eb28b65afd62405299f061c9173a81de" : reserveOrder["Gender"].ToString() == "1" ? "b589b771e6004d2282fddb03accc7b43" : "";

            var assistantData = GetAssistantData(ctx);
            var guestTypeDynCol = obj["CRM_GUESTTYPEENTRY"] as DynamicObjectCollection;
            var guestTypeObj = new DynamicObject(guestTypeDynCol.DynamicCollectionItemPropertyType);
            guestTypeObj["FGuestTypeId_Id"] = reserveOrder["OrderType"].ToString() == "A" ? "5eba71a00d947e" : "5eba71e00d9480";
            guestTypeDynCol.Add(guestTypeObj);

            var hobbyDynCol = obj["CRM_HOBBYENTRY"] as DynamicObjectCollection;
            var descriptions = Convert.ToString(reserveOrder["FDescription"]);
            foreach (var description in descriptions.Split(','))
            {
                foreach (DataRow row in assistantData.Rows)
                {
                    if (row["FNUMBER"].ToString() == "ConsumePreferenceType" && row["FDATAVALUE"].ToString() == description)
                    {
                        var hobbyObj = new DynamicObject(hobbyDynCol.DynamicCollectionItemPropertyType);
                        hobbyObj["HobbyTypeId_Id"] = row["FENTRYID"].ToString();
                        hobbyDynCol.Add(hobbyObj);
                        break;
                    }
                }
            }
            // Every anniversary of the feast type becomes a memorial entry dated with the meal
            // date text, but only for order type "B" with a feast type set.
            var memorialDynCol = obj["CRM_GUESTMEMORIALENTRY"] as DynamicObjectCollection;
            if (reserveOrder["OrderType"].ToString() == "B" && reserveOrder["FFeastTypeID"] != null)
            {
                var feastTypeObj = reserveOrder["FFeastTypeID"] as DynamicObject;
                foreach (var anniObj in feastTypeObj["Anniversary"] as DynamicObjectCollection)
                {
                    var memorialObj = new DynamicObject(memorialDynCol.DynamicCollectionItemPropertyType);
                    memorialObj["MemorialId_Id"] = anniObj["Anniversary_Id"];
                    memorialObj["MemorialDate"] = reserveOrder["MealDate"].ToString();
                    memorialDynCol.Add(memorialObj);
                }
            }
            list.Add(obj);

            var res = SaveSubmitAudit(ctx, list, businessInfo);
            Logger.Info("CreateCRMGuest.SaveSubmitAudit", res.ReturnValue.ToString());
            if (!res.Result)
            {
                throw new Exception(res.ReturnValue.ToString());
            }
        }
        /// <summary>
        /// Starts from a built-in default level id and returns it when the org has no
        /// OptRODefGuestLevel option value. Otherwise the option value is matched against FNUMBER
        /// of entries in one fixed assistant data group that have document status 'C' and forbid
        /// status 'A'. When no such entry exists, ExecuteScalar falls back to the default.
        /// </summary>
        private string GetCRMGuestLevel(Context ctx, int orgId)
        {
            string guestLevel = "aa5c8bc7-7e68-4dff-8296-1b3fe569c1fe";
            string code = new SysOptionService().GetSysOptionValue<string>(ctx, "OptRODefGuestLevel", orgId);
            if (string.IsNullOrEmpty(code))
            {
                return guestLevel;
            }
            string sql = String.Format(@"select e.FEntryId
				from T_BAS_ASSISTANTDATA t 
				left join T_BAS_ASSISTANTDATAENTRY e on e.FID = t.FID
				left join T_BAS_ASSISTANTDATAENTRY_L el on el.FENTRYID = e.FENTRYID and el.FLOCALEID = {0}
				where t.FID = '9d69a3b847634a2dbeec2bea1e8edd88' AND e.FNUMBER = @code and e.FDOCUMENTSTATUS='C' and e.FFORBIDSTATUS='A'", ctx.UserLocale.LCID);
            guestLevel = DBUtils.ExecuteScalar<string>(ctx, sql, guestLevel, new SqlParam("@code", KDDbType.String, code));
            return guestLevel;
        }
        /// <summary>
        /// Runs save, submit and audit in that order and stops at the first step that fails,
        /// leaving Result false and ReturnValue set to a message naming the step. The first Save
        /// call returns the saved objects that supply the primary keys. The second goes through the
        /// "Save" operation with BusinessInfo, and submit and audit then act on those keys. Any
        /// exception is caught and reported with its message after a fixed prefix, so callers only
        /// need to check Result.
        /// </summary>
        private ResponseInfoV2 SaveSubmitAudit(Context ctx, List<DynamicObject> objList,BusinessInfo bussInfo)
        {
            ResponseInfoV2 responseInfo = new ResponseInfoV2()
            {
                Result = false,
                ReturnValue = string.Empty
            };
            try
            {
                var saveSes = BusinessDataServiceHelper.Save(ctx, objList.ToArray());
                // Keys are taken from the objects returned by the save, so submit and audit act on
                // exactly those records.
                var pks = saveSes.Select(
                a => OrmUtils.GetPrimaryKeyValue(a, true)).ToArray();
                var saveOp = OperateOption.Create();
                var saveResult = BusinessDataServiceHelper.Save(ctx, bussInfo, saveSes, saveOp, "Save");
                if (!CheckSaveAndAuditResult("保存", saveResult, responseInfo))
                {
                    return responseInfo;
                }
                var submitOp = OperateOption.Create();
                var submitResult = BusinessDataServiceHelper.Submit(ctx, bussInfo, pks, "Submit", submitOp);
                if (!CheckSaveAndAuditResult("提交", submitResult, responseInfo))
                {
                    return responseInfo;
                }
                var auditOprt = OperateOption.Create();
                var auditResult = BusinessDataServiceHelper.Audit(ctx, bussInfo, pks, auditOprt);
                if (!CheckSaveAndAuditResult("审核", auditResult, responseInfo))
                {
                    return responseInfo;
                }
                responseInfo.Result = true;
            }
            catch (Exception e)
            {
                responseInfo.Result = false;
                responseInfo.ReturnValue = "单据保存失败！详细信息：" + e.Message;
                return responseInfo;
            }
            return responseInfo;
        }
        /// <summary>
        /// Returns true to let the chain continue. A null result is reported as an unknown failure
        /// of the named step; when IsSuccess is false, all validation error messages are joined
        /// with commas after the step name.
        /// </summary>
        private bool CheckSaveAndAuditResult(string op, IOperationResult result, ResponseInfoV2 res)
        {
            if (result == null)
            {
                res.Result = false;
                res.ReturnValue = $"单据{op}未知原因失败！";
                return false;
            }
            else if (result.IsSuccess == false)
            {
                res.Result = false;
                res.ReturnValue = $"单据{op}失败！{string.Join(",", result.ValidationErrors.Select(x => x.Message))}";
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Reads every entry of the ConsumePreferenceType and SpecialDayType groups with document
        /// status 'C' and forbid status 'A', with its value in the user's locale. FNUMBER holds the
        /// group number, which the hobby loops use to keep only ConsumePreferenceType rows. Only
        /// the first table of the data set is returned.
        /// </summary>
        private DataTable GetAssistantData(Context ctx)
        {
            string sql = String.Format("SELECT l.FDATAVALUE, data.FNUMBER, a.FENTRYID FROM T_BAS_ASSISTANTDATA data \r\nINNER JOIN T_BAS_ASSISTANTDATAENTRY a ON data.FID = a.FID\r\nINNER JOIN T_BAS_ASSISTANTDATAENTRY_l l ON a.FENTRYID = l.FENTRYID AND l.FLOCALEID = {0}\r\n WHERE data.FNUMBER IN ('ConsumePreferenceType','SpecialDayType') AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A'", ctx.UserLocale.LCID);
            var assistantDataSet = DBUtils.ExecuteDataSet(ctx, sql);
            return assistantDataSet.Tables[0];
        }

        /// <summary>
        /// Passes at once when the order has no rooms. Otherwise it finds the shop period whose
        /// time range holds the meal time and requires it to be the period chosen on the order. It
        /// then rejects the order if any other active, non-cancelled order in the same org books
        /// one of its rooms inside that period on the meal day. Failures come back with Name and
        /// Message set and SuccessStatus false.
        /// </summary>
        public OperateResult CheckReserveRoomStatus(Context ctx, DynamicObject dynamicObject)
        {
            OperateResult result = new OperateResult()
            {
                PKValue = "CheckReserveRoomStatus",
                SuccessStatus = false

            };
            // Returning early here also keeps the room id list built below from being empty.
            var roomEntity = dynamicObject["FEntity"] as DynamicObjectCollection;
            if (!roomEntity.Any())
            {
                result.SuccessStatus = true;
                return result;
            }
            string roomIds = string.Join(",", roomEntity.Select(x => x["RoomID_Id"]));
            DateTime mealDate = Convert.ToDateTime(dynamicObject["MealDate"]);
            int orgId = Convert.ToInt32(dynamicObject["FOrgId_Id"]);
            // A period is accepted when the meal's time of day lies between BeginTime and EndTime.
            // For periods whose begin and end fall on different days, it is also accepted when the
            // time is after the start or before the end. isNextDay is the day difference between
            // FDAYSTART and FDAYEND, and it sets the end date of the booking window below.
            string sql = @"/*dialect*/ SELECT P.FID, l.FNAME, FTIMESTART, FTIMEEND, DATEDIFF(dd, CONVERT(DATE, FDAYSTART),CONVERT(DATE, FDAYEND) ) isNextDay
FROM    POS_ShopPeriod p
INNER JOIN POS_ShopPeriod_l l ON p.FID = l.FID AND l.FLOCALEID = @localId
WHERE   (( CONVERT(TIME, @date) BETWEEN CONVERT(TIME, BeginTime)--时段没有跨天，当前时间 [开始时间，结束时间]
                                   AND     CONVERT(TIME, EndTime) )
        OR ( DATEPART(d, BeginTime) <> DATEPART(d, EndTime)--时段跨天，取当前时间>开始时间 or 当前时间<结束时间
             AND ( CONVERT(TIME, @date) > CONVERT(TIME, BeginTime)
                   OR CONVERT(TIME, @date) < CONVERT(TIME, EndTime)
                 )
           ))
           AND FDOCUMENTSTATUS='C'
           AND FFORBIDSTATUS='A'
           AND FUSEORGID=@orgId";
            List<SqlParam> parameters = new List<SqlParam>()
            {
                new SqlParam("@date", KDDbType.DateTime, mealDate),
                new SqlParam("@localId", KDDbType.Int16, ctx.UserLocale.LCID),
                new SqlParam("@orgId", KDDbType.Int32, orgId)
            };
            string fShopPeriodName = string.Empty;
            string timeStart = string.Empty;
            string timeEnd = string.Empty;
            long fShopPeriodId = 0;
            int isNextDay = 0;
            using (var rdr = DBUtils.ExecuteReader(ctx, sql, parameters))
            {
                // If several periods match, each row overwrites the previous one, so the last row
                // returned is the one checked.
                while (rdr.Read())
                {
                    fShopPeriodId = Convert.ToInt64(rdr["FID"]);
                    fShopPeriodName = rdr["FNAME"].ToString();
                    timeStart = rdr["FTIMESTART"].ToString();
                    timeEnd = rdr["FTIMEEND"].ToString();
                    isNextDay = Convert.ToInt16(rdr["isNextDay"].ToString());
                }
            }
            if (string.IsNullOrEmpty(fShopPeriodName))
            {
                result.Name = "无法保存";
                result.Message = "就餐时间没有对应的市段！";
                Logger.Info("CheckReserveRoomStatus", result.Message);
                return result;
            }
            // The matched period must be the one stored on the order; for example, a meal time
            // that falls in an evening period fails when the order names a different period.
            if (fShopPeriodId != Convert.ToInt64(dynamicObject["ShopPeriod_Id"]))
            {
                result.Name = "无法保存";
                result.Message = $"就餐时间【{mealDate}】不属于市段【{fShopPeriodName}】！";
                Logger.Info("CheckReserveRoomStatus", result.Message);
                return result;
            }
            // With a meal on day D and a period from 22:00 to 02:00 with isNextDay 1, the window
            // runs from D 22:00 to D+1 02:00; with isNextDay 0 both ends stay on D. The time
            // strings are used as the database returned them.
            string timeStartString = mealDate.ToString("yyyy-MM-dd") + " " + timeStart;
            string timeEndString;
            if (isNextDay != 0)
            {
                timeEndString = mealDate.AddDays(1).ToString("yyyy-MM-dd") + " " + timeEnd;
            }
            else
            {
                timeEndString = mealDate.ToString("yyyy-MM-dd") + " " + timeEnd;
            }

            // Only orders with FORDERSTATUS 'A' or 'B' and FCANCELSTATUS 'A' count as occupying a
            // room. The order being checked is excluded by its own Id, so saving it again does not
            // clash with itself.
            sql = $@"/*dialect*/ SELECT o.FBILLNO, room.FNUMBER AS RoomNo FROM T_JALMEREN_ReservationOrder o
INNER JOIN T_JALMEREN_ReservationRoom r ON o.FID = r.FID
INNER JOIN POS_ROOMS room ON r.FROOMID = room.FID
WHERE o.FMEALDATE BETWEEN '{timeStartString}' AND '{timeEndString}'
AND r.FROOMID in ({roomIds})
AND o.FORGID = {orgId}
AND O.FID<>{dynamicObject["Id"]}
AND O.FORDERSTATUS IN ('A', 'B')
AND O.FCANCELSTATUS = 'A' ";
            using (var rdr = DBUtils.ExecuteReader(ctx, sql))
            {
                // The first conflicting row ends the check, and its bill number and room number go
                // into the message.
                while (rdr.Read())
                {
                    result.Name = "无法保存";
                    result.Message = $"存在门店预订单【{rdr["FBILLNO"]}】在市段【{fShopPeriodName}】已预定房台【{rdr["RoomNo"]}】！";
                    Logger.Info("CheckReserveRoomStatus", result.Message);
                    return result;
                }
            }
            result.SuccessStatus = true;
            return result;
        }

        /// <summary>
        /// Sends the order's rooms and meal time to the CRM sendTemplateMessage endpoint for the
        /// customer's OpenID. Success is reported only when the reply's "error" field is exactly
        /// "ok"; any other reply, or any exception, gives SuccessStatus false with a message.
        /// </summary>
        public OperateResult SendWechatMsg(Context ctx, DynamicObject dynamicObject)
        {
            OperateResult result = new OperateResult()
            {
                PKValue = "CheckReserveRoomStatus",
                SuccessStatus = false

            };

            string roomNames = string.Empty;
            var roomEntity = dynamicObject["FEntity"] as DynamicObjectCollection;
            if (roomEntity != null && roomEntity.Any())
            {
                // Rooms are rendered as "(number)name" and joined with commas, for example
                // "(A01)Hall,(A02)Garden"; with no rooms the value is an empty string.
                roomNames = string.Join(",", roomEntity.Select(x=> { var roomDyn= x["RoomID"] as DynamicObject;
                    return $"({roomDyn["Number"]}){roomDyn["Name"]}";
                    }));
            }
            DateTime mealDate = Convert.ToDateTime(dynamicObject["MealDate"]);
            Dictionary<string, object> keyValues = new Dictionary<string, object>();
            keyValues.Add("itype",30);
            keyValues.Add("incode", dynamicObject["OpenID"]);
            keyValues.Add("value", roomNames);
            // The meal time is sent as text with seconds, the org id travels under curscore, and
            // the order id under fposflowid.
            keyValues.Add("curvalue", mealDate.ToString("yyyy-MM-dd HH:mm:ss"));
            keyValues.Add("curscore", dynamicObject["FOrgId_Id"]);
            keyValues.Add("fposflowid",dynamicObject["Id"]);
            try
            {
                CommonService commonService = new CommonService();
                CRMAccessParamInfo accessInfo = commonService.GetCRMAccessParameter(ctx);
                // A token is fetched on every call from the CRM access parameters and appended to
                // the URL as access_token. A trailing slash on the configured URL is trimmed first
                // so the path has a single separator, and the logged request line leaves the token
                // out.
                string token = commonService.GetToken(ctx, accessInfo);
                var request = KDObjectConverter.SerializeObject(keyValues);
                string requestUrl = string.Format("{0}/api/vip/sendTemplateMessage.action?access_token={1}", accessInfo.Url.TrimEnd('/'), token);
                Logger.Info("ReservationOrderService.SendWechatMsg", $"(req)[{accessInfo.Url.TrimEnd('/')}/api/vip/sendTemplateMessage.action]{request}");
                // 300000 is passed to HttpHelper.HttpPost as its timeout argument.
                string response = HttpHelper.HttpPost(requestUrl, request, "application/json", 300000);
                Logger.Info("ReservationOrderService.SendWechatMsg", $"(resp){response}");
                var res = JSONObject.Parse(response);
                var error = res.GetValue<string>("error", "");
                if (error == "ok")
                {
                    result.SuccessStatus = true;
                }
                else
                {
                    result.Message = "公众号推送消息失败！";
                    return result;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("ReservationOrderService.SendWechatMsg", "门店预订单推送公众号信息异常", ex);
                result.Message = ex.Message;
                return result;
            }

            return result;
        }

        /// <summary>
        /// The action is the second '/'-separated segment of ActionName, so
        /// "reservation/getshopattr" selects GetShopAttribute. A name without '/' makes ElementAt
        /// throw. Unknown actions return code 303 with its stock message and Result false.
        /// </summary>
        public ResponseInfo Process(Context ctx, ContactInfo contact)
        {
            string actionName = contact.ActionName.Split('/').ElementAt(1);
            ResponseInfoV2 responseInfo = new ResponseInfoV2
            {
                Result = false
            };
            switch (actionName)
            {
                case "getReserveOrderForPOS":
                    responseInfo = GetReserveOrderForPOS(ctx, contact);
                    break;
                case "updateReservationStatus":
                    responseInfo = UpdateReservationStatus(ctx, contact);
                    break;
                
                case "getposroomstatus":
                    responseInfo = GetPosRoomStatus(ctx, contact);
                    break;
                case "getshopattr":
                    responseInfo = GetShopAttribute(ctx, contact);
                    break;
                default:
                    responseInfo.Code = 303;
                    responseInfo.Message = MessageHelper.GetCodeMessage(303);
                    break;
            }
            return responseInfo;
        }
        private ResponseInfoV2 UpdateReservationStatus(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfoV2 response = new ResponseInfoV2 { Result = true };
            string FOrderStatus = string.Empty;
            Newtonsoft.Json.Linq.JArray FBillNos = null;
            int orgId = 0;
            contactInfo.PostData.HandleToken(filter =>
            {
                FBillNos = filter.GetValue<Newtonsoft.Json.Linq.JArray>("FBillNos");
                orgId = filter.GetValue<int>("FOrgId");
                FOrderStatus = filter.GetValue<string>("FOrderStatus");
            });
            if (FBillNos == null)
            {
                response.Result = false;
                response.Message = "FBillNos参数不允许为空";
                return response;
            }
            if (string.IsNullOrEmpty(FOrderStatus))
            {
                FOrderStatus = "C";
            }
            List<SqlParam> parameters = new List<SqlParam>()
            {
                new SqlParam("@status", KDDbType.String, FOrderStatus),
                new SqlParam("@orgId", KDDbType.Int32, orgId)
            };
            List<string> billNoNames = new List<string>();
            for (int index = 0; index < FBillNos.Count; index++)
            {
                string paramName = "@billNo" + index;
                billNoNames.Add(paramName);
                parameters.Add(new SqlParam(paramName, KDDbType.String, FBillNos[index].ToString()));
            }
            string billNoList = billNoNames.Count > 0 ? string.Join(",", billNoNames) : "''";
            string sql = $"update T_JALMEREN_ReservationOrder set FORDERSTATUS = @status where FBILLNO in ({billNoList}) and FORGID = @orgId";
            var effectRow = DBUtils.Execute(ctx, sql, parameters);
            if (effectRow <= 0)
            {
                response.Result = false;
                response.Message = "更新失败，影响行数0";
            }
            return response;
        }
        /// <summary>
        /// Returns the department of a food kind, or 0 when the kind has no row.
        /// </summary>
        private int GetFoodDeptID(Context ctx, string kindId)
        {
            string sql = $"SELECT DEPTID FROM POS_FOODKIND where FID = {kindId}";
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0);
        }
        /// <summary>
        /// Lists the org's orders with status 'B' or 'D' whose meal date is within two months back
        /// from now and, by calendar day, not before today. Filter text from the post is appended
        /// verbatim after these conditions, so it has to start with its own connector such as AND.
        /// Each returned order costs two more queries, one for its room ids and one for its foods.
        /// </summary>
        private ResponseInfoV2 GetReserveOrderForPOS(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfoV2 response = new ResponseInfoV2 { Result = true, ReturnValue = string.Empty };
            int fid = 0;
            int orgId = 0;
            string filterString = string.Empty;
            contactInfo.PostData.HandleToken(filter =>
            {
                fid = filter.GetValue<int>("FID");
                orgId = filter.GetValue<int>("OrgId");
                filterString = filter.Value<string>("Filter") ?? string.Empty;
            });
            string sql = $@"/*dialect*/ SELECT ro.FID, ro.FBILLNO,ro.FCUSTOMERCOUNT,ro.FMEALDATE,ro.FCUSTOMERNAME,ro.FPHONENO,
ISNULL(rol.FDESCRIPTION, '') AS FDESCRIPTION,ro.FORDERSTATUS,ro.FORDERTYPE,ro.FCREATEDATE,ro.FCREATORID,ro.PREDESKCOUNT,ro.FRESERVEAMT,
ro.FFEASTNAME,ISNULL(ftl.FNAME, '') AS FeastTypeName, ro.FFEASTID,ro.FRESERVEDESKCOUNT,ro.FORDERAMT FROM T_JALMEREN_ReservationOrder ro
LEFT JOIN T_JALMEREN_ReservationOrder_l rol ON ro.fid = rol.FID AND rol.FLocaleID={ctx.UserLocale.LCID}
LEFT JOIN FeastType ft ON ro.FFEASTTYPEID = ft.FID
LEFT JOIN FeastType_l ftl ON ftl.FID = ro.FFEASTTYPEID AND ftl.FLocaleID={ctx.UserLocale.LCID}
WHERE ro.FORDERSTATUS IN ('B', 'D') AND ro.FORGID = {orgId} and ro.FMEALDATE >= DATEADD(MONTH, -2, GETDATE()) 
 and CONVERT(varchar(10), FMEALDATE, 23)>=CONVERT(varchar(10), GETDATE(), 23)";
            if (fid != 0)
            {
                // A non-zero FID keeps only orders whose FID is at least that value.
                sql += $" AND ro.FID >= {fid}";
            }
            if (!string.IsNullOrEmpty(filterString))
            {
                sql += $" {filterString}";
            }
            List<ReservationOrder> orders = new List<ReservationOrder>();

            using (var rdr = DBUtils.ExecuteReader(ctx, sql))
            {
                while (rdr.Read())
                {
                    var order = new ReservationOrder();
                    order.FID = Convert.ToInt32(rdr["FID"].ToString());
                    order.BillNo = rdr["FBILLNO"].ToString();
                    order.CustomerCount = Convert.ToInt32(rdr["FCUSTOMERCOUNT"].ToString());
                    order.MealDate = rdr["FMEALDATE"].ToString();
                    order.CustomerName = rdr["FCUSTOMERNAME"].ToString();
                    order.PhoneNo = rdr["FPHONENO"].ToString();
                    order.Description = rdr["FDESCRIPTION"].ToString();
                    order.OrderStatus = rdr["FORDERSTATUS"].ToString();
                    order.OrderType = rdr["FORDERTYPE"].ToString();
                    order.CreateDate = rdr["FCREATEDATE"].ToString();
                    order.CreatorId = Convert.ToInt32(rdr["FCREATORID"].ToString());
                    order.FeastTypeName = rdr["FeastTypeName"].ToString();
                    order.FeastName = rdr["FFEASTNAME"].ToString();
                    order.FeastID = Convert.ToInt32(rdr["FFEASTID"].ToString());
                    order.ReserveDeskCount = Convert.ToInt32(rdr["FRESERVEDESKCOUNT"].ToString());
                    order.PreDeskCount = Convert.ToInt32(rdr["PREDESKCOUNT"].ToString());
                    order.ReserveAmt = Convert.ToDouble(rdr["FRESERVEAMT"].ToString());
                    order.OrderAmt = Convert.ToDouble(rdr["FORDERAMT"].ToString());
                    order.RoomIds = GetReserveRoomIds(ctx, order.FID);
                    order.Foods = GetReserveFoods(ctx, order.FID);
                    orders.Add(order);
                }
            }
            response.ReturnValue = orders;
            return response;
        }

        /// <summary>
        /// Returns the room ids of one order's room entry, or an empty list when it has none.
        /// </summary>
        private List<int> GetReserveRoomIds(Context ctx, int fid)
        {
            string sql = $"SELECT FROOMID FROM T_JALMEREN_ReservationRoom where fid = {fid}";
            List<int> res = new List<int>();
            using (var rdr = DBUtils.ExecuteReader(ctx, sql))
            {
                while (rdr.Read())
                {
                    res.Add(Convert.ToInt32(rdr["FROOMID"].ToString()));
                }
                return res;
            }
        }
        /// <summary>
        /// Returns each banquet food of the order with its name, price and quantity; foods with no
        /// row in pos_fooddef_l are left out by the inner join.
        /// </summary>
        private List<ReserveFeastFood> GetReserveFoods(Context ctx, int fid)
        {
            string sql = $@"SELECT f.FFOODID, l.FNAME, f.FFEASTFOODPRICE, f.FFOODQTY FROM T_JALMEREN_ReserveFeastFood f
INNER JOIN pos_fooddef_l l ON f.FFOODID = l.FOODID where f.fid = {fid}";
            List<ReserveFeastFood> res = new List<ReserveFeastFood>();
            using (var rdr = DBUtils.ExecuteReader(ctx, sql))
            {
                while (rdr.Read())
                {
                    ReserveFeastFood food = new ReserveFeastFood();
                    food.FoodId = Convert.ToInt32(rdr["FFOODID"].ToString());
                    food.FoodName = rdr["FNAME"].ToString();
                    food.FoodPrice = Convert.ToDouble(rdr["FFEASTFOODPRICE"].ToString());
                    food.FQty = Convert.ToDouble(rdr["FFOODQTY"].ToString());
                    res.Add(food);
                }
                return res;
            }
        }

        /// <summary>
        /// Reads the org, date, period and the room and order filters from the post; a missing
        /// FDate means today at midnight. An org id of 0 or less raises CustomerException 302.
        /// Result is true only when the org has at least one room type, since every type is
        /// returned even with no rooms.
        /// </summary>
        private ResponseInfoV2 GetPosRoomStatus(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfoV2 response = new ResponseInfoV2 { Result = false, ReturnValue = string.Empty };
            int orgId = 0;
            DateTime date = DateTime.Now.Date;
            int shopPeriod = 0; ;
            string roomState = string.Empty;
            string roomType = string.Empty;
            string roomName = string.Empty;
            string orderid = string.Empty;
            contactInfo.PostData.HandleToken(filter =>
            {
                orgId = filter.GetValue<int>("FOrgId");
                date = filter["FDate"]==null?date: filter.GetValue<DateTime>("FDate");
                shopPeriod = filter.GetValue<int>("ShopPeriod");
                roomName = filter.GetValue<string>("RoomName");
                roomState = filter.GetValue<string>("RoomState");
                roomType = filter.GetValue<string>("FRoomType");
                orderid = filter.GetValue<string>("OrderId");
            });
            if (orgId <= 0)
            {
                throw new CustomerException(302, "");
            }
            var res = GetPosRoomStatus(ctx, orgId, date, shopPeriod, roomState, roomType, roomName, orderid);
            response.ReturnValue = res;
            response.Result = res.Count > 0;
            return response;
        }
        /// <summary>
        /// Returns, for each org, its distinct shop pictures and shop marks. The joins give one row
        /// per picture and mark pair, so two pictures and three marks yield six rows. Grouping by
        /// org and Distinct reduce those six rows back to two pictures and three marks, and the
        /// empty strings produced by ISNULL are dropped. All orgs are read, and when FOrgId is
        /// above 0 the filter is applied in memory.
        /// </summary>
        private ResponseInfoV2 GetShopAttribute(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfoV2 response = new ResponseInfoV2 { Result = false, ReturnValue = string.Empty };
            int orgId = 0;
            contactInfo.PostData.HandleToken(filter =>
            {
                orgId = filter.GetValue<int>("FOrgId");
            });
            string sql = @"SELECT a.FUSEORGID, ISNULL(b.FSHOPPICTURE, '') AS FSHOPPICTURE, ISNULL(c.FDATAVALUE, '') AS FSHOPMARK FROM POS_SYSSET a
left JOIN T_JALMEREN_ShopPictureEntry b ON a.FID = b.FID
LEFT JOIN
(SELECT s.FID, l.FDATAVALUE FROM T_JALMEREN_FShopMarkEntry s
INNER JOIN T_BAS_ASSISTANTDATAENTRY_l l ON s.FSHOPMARK = l.FENTRYID) c ON a.fid = c.fid";
            var resultData = DBUtils.ExecuteEnumerable(ctx, sql, System.Data.CommandType.Text, new SqlParam[0]);
            if (orgId > 0)
            {
                resultData = resultData.Where(x => x.GetInt32(0) == orgId);
            }
            response.Result = true;
            response.Code = 200;
            response.ReturnValue = resultData
                .Select(x => new { orgid = x.GetInt32(0), pictureId = x.GetString(1), mark = x.GetString(2) })
                .GroupBy(x => x.orgid)
                .Select(g =>new { orgid = g.Key, picture = g.Select(x => x.pictureId).Distinct().Where(x => !string.IsNullOrEmpty(x)).ToArray(), mark =  g.Select(x => x.mark).Distinct().Where(x => !string.IsNullOrEmpty(x)).ToArray() })
                .ToArray();
            return response;
        }
        /// <summary>
        /// Builds the room board for one org and shop period. It lists every room with status 'C'
        /// and forbid status 'A' that matches the optional type and name filters, grouped under the
        /// org's room types. Each room carries a RoomState: "1" when an order with status 'A' or
        /// 'B' books it within the period window, and "2" when the order named by orderid includes
        /// it and it is not "1". Every other room gets "0", and rooms whose type is not in the type
        /// list are left out.
        /// </summary>
        private List<RoomStatus> GetPosRoomStatus(Context ctx, int orgId, DateTime date, int shopPeriod, string roomState, string roomType, string roomName,string orderid)
        {

            string roomTypeSql = $@"select PRT.FID,PRTL.FNAME from POS_RoomType PRT
            left join POS_RoomType_L PRTL on PRT.FID=PRTL.FID
            where PRT.FUSEORGID={orgId}";


            var roomTypeSet = DBUtils.ExecuteDataSet(ctx, roomTypeSql);
            var roomTypes = roomTypeSet.Tables[0];//房台类型


            string roomFilter = "";
            List<SqlParam> roomParams = new List<SqlParam>();
            if (!string.IsNullOrEmpty(roomType))
            {
                // The type and name filters are passed as parameters; the name is matched as a
                // substring through LIKE with % on both sides.
                roomFilter += " and  FRoomTypeInfo=@roomType ";
                roomParams.Add(new SqlParam("@roomType", KDDbType.String, roomType));
            }
            if (!string.IsNullOrEmpty(roomName))
            {
                roomFilter += " and  PRL.FName like @roomName ";
                roomParams.Add(new SqlParam("@roomName", KDDbType.String, "%" + roomName + "%"));
            }
            // The empty-string columns reserve places for the order fields and the state, which
            // the loop below fills in for each room.
            string sql = $@"select 
            PR.FID			--房台id
            ,PR.FNumber		--房台编码 
            ,PRL.FName		--房台名称
            ,PR.FUseOrgId	--使用组织
            ,PR.PErsonNum	--可容人数
            ,FRoomTypeInfo	--房台类型
            ,PRT.FNAME as FTypeName --房台类型名称
            ,'' OrderId		--预定单id
            ,'' FMealDate	--预定时间
            ,''	FCustomerName	--预定人
            ,''	OrderType	--预定单类型
            ,'' RoomState	--房台状态
            from  POS_Rooms PR
            left join POS_ROOMS_L PRL on PR.FID=PRL.FID and PRL.FLOCALEID={ctx.UserLocale.LCID}
            left join (select PRT.FID,PRTL.FNAME from POS_RoomType PRT  --房台类型
            left join POS_RoomType_L PRTL on PRT.FID=PRTL.FID and PRTL.FLOCALEID={ctx.UserLocale.LCID}) PRT 
            on PRT.FID=PR.FROOMTYPEINFO
            where FUseOrgId={orgId} and pr.fdocumentstatus = 'C' AND pr.fforbidstatus='A'
            {roomFilter}
            ";
            var dataset = DBUtils.ExecuteDataSet(ctx, sql, roomParams);//房态ds
            var dt = dataset.Tables[0];//房态dt


            // A shopPeriod of 0 or an unknown id returns no rows. In that case no time condition
            // is added and every non-cancelled order of the org is considered.
            string shopPeriodSql = $@"/*dialect*/
            select
            PSP.FID 
            ,PSP.FUseOrgId   
            ,PSPL.FName     
            ,FDayStart      
            ,FTimeStart     
            ,BeginTime      
            ,FDayEnd        
            ,FTimeEnd       
            ,EndTime        
            from POS_ShopPeriod PSP 
            left join POS_SHOPPERIOD_L PSPL 
            on PSP.FID=PSPL.FID and PSPL.FLOCALEID={ctx.UserLocale.LCID}
            where FUSEORGID={orgId} and PSP.FID={shopPeriod} AND PSP.fdocumentstatus = 'C' AND PSP.fforbidstatus='A'";
            var shopPeriodSet = DBUtils.ExecuteDataSet(ctx, shopPeriodSql);

            string shopPeriodStr = "";
            if (shopPeriodSet != null && shopPeriodSet.Tables.Count > 0)
            {
                var shopPeriods = shopPeriodSet.Tables[0];//时间
                if (shopPeriods != null && shopPeriods.Rows.Count > 0)
                {
                    // Only the hour and minute of the period's BeginTime and EndTime are used;
                    // they are placed on the requested date to form the window an order's meal
                    // time must fall in.
                    var BEGINTIME = Convert.ToDateTime(shopPeriods.Rows[0]["BEGINTIME"]);
                    var ENDTIME = Convert.ToDateTime(shopPeriods.Rows[0]["ENDTIME"]);
                    DateTime BeginTime = DateTime.Now;
                    DateTime EndTime = DateTime.Now;
                    BeginTime = new DateTime(date.Year, date.Month, date.Day, BEGINTIME.Hour, BEGINTIME.Minute, 0);
                    // An ENDTIME on day 1 keeps the window within the requested date. Otherwise
                    // the window spans two days: if the requested hour is before the begin hour,
                    // it runs from the previous day's begin to this day's end, else from this
                    // day's begin to the next day's end. For example, begin 22:00, end 02:00 and a
                    // date at midnight give D-1 22:00 to D 02:00. An end with second 59 is moved
                    // up one minute, so 01:59:59 ends at 02:00.
                    if (ENDTIME.Day == 1)
                    {
                        EndTime = new DateTime(date.Year, date.Month, date.Day, ENDTIME.Hour, ENDTIME.Minute, 0);
                    }
                    else if (ENDTIME.Second == 59)
                    {
                        if (date.Hour < BEGINTIME.Hour)
                        {
                            EndTime = new DateTime(date.Year, date.Month, date.Day, ENDTIME.Hour, ENDTIME.Minute, 0).AddMinutes(1);
                            BeginTime = BeginTime.AddDays(-1);
                        }
                        else
                        {
                            EndTime = new DateTime(date.Year, date.Month, date.Day, ENDTIME.Hour, ENDTIME.Minute, 0).AddDays(1).AddMinutes(1);
                        }
                    }
                    else
                    {
                        if (date.Hour < BEGINTIME.Hour)
                        {
                            EndTime = new DateTime(date.Year, date.Month, date.Day, ENDTIME.Hour, ENDTIME.Minute, 0);
                            BeginTime = BeginTime.AddDays(-1);
                        }
                        else
                        {
                            EndTime = new DateTime(date.Year, date.Month, date.Day, ENDTIME.Hour, ENDTIME.Minute, 0).AddDays(1);
                        }
                    }
                    // Both bounds of the window are inclusive.
                    shopPeriodStr += $" and '{EndTime.ToString("yyyy-MM-dd HH:mm:ss")}'>=TKRO.FMealDate and TKRO.FMealDate>='{BeginTime.ToString("yyyy-MM-dd HH:mm:ss")}'";
                }
            }

            string orderSql = $@"
            select 
            TKRO.FID				--预定单id
            ,TKRO.FMealDate			--预定时间
            ,TKRO.FCustomerName		--预定人
            ,TKRO.FOrderStatus		--预定状态
            ,TKRO.FORDERTYPE		--预定类型
            ,TKRR.FRoomID           --房台id
            from T_JALMEREN_ReservationOrder TKRO
            inner join T_JALMEREN_ReservationRoom TKRR on TKRO.FID=TKRR.FID
            where TKRO.FCANCELSTATUS='A' 
            and FOrgId={orgId}
            {shopPeriodStr}
            ";
            
            var orderSet = DBUtils.ExecuteDataSet(ctx, orderSql);
            var reservationOrders = orderSet.Tables[0];//预定单
            // For each room, the first order row returned by Select with status 'A' or 'B'
            // supplies the order id, meal time, customer and type, and marks the room "1"; rooms
            // without such an order stay "0".
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var fid = Convert.ToString(dt.Rows[i]["FID"]);
                var ddStr = string.Format(" FRoomID='{0}' and (FOrderStatus='A' or FOrderStatus='B')  ", fid);
                // Select filters the order rows read once above, so no query runs per room.
                var dr = reservationOrders.Select(ddStr).ToList();
                dt.Rows[i]["RoomState"] = "0";
                if (dr.Count > 0)
                {
                    dt.Rows[i]["OrderId"] = dr[0]["FID"];
                    dt.Rows[i]["FMealDate"] = dr[0]["FMealDate"];
                    dt.Rows[i]["FCustomerName"] = dr[0]["FCustomerName"];
                    dt.Rows[i]["OrderType"] = dr[0]["FORDERTYPE"];

                    if (Convert.ToString(dr[0]["FOrderStatus"]) == "A" || Convert.ToString(dr[0]["FOrderStatus"]) == "B")
                    {
                        dt.Rows[i]["RoomState"] = "1";
                    }
                    else
                    {
                        dt.Rows[i]["RoomState"] = "0";
                    }
                }

                // When orderid is given, the room gets "2" if that order, whatever its status
                // within the window, includes the room and no active order has already set it to
                // "1".
                if (!string.IsNullOrEmpty(orderid))
                {
                    var drss = reservationOrders.Select($@"FID='{orderid}'").ToList();
                    for (int d = 0; d < drss.Count; d++)
                    {
                        if (fid == Convert.ToString(drss[d]["FRoomID"]) && Convert.ToString(dt.Rows[i]["RoomState"]) != "1")
                        {
                            dt.Rows[i]["RoomState"] = "2"; //如果房台有已点单，则为2
                        }
                    }
                }

            }


            // A RoomState of "1" keeps only booked rooms, and any other non-empty value keeps the
            // rest. When nothing matches, an empty DataTable without columns replaces dt, which
            // the grouping loop then reads as zero rows.
            if (!string.IsNullOrEmpty(roomState))
            {
                if (roomState == "1")
                {
                    if (dt.Select(" RoomState='1' ").Count() > 0)
                    {
                        dt = dt.Select(" RoomState='1' ").CopyToDataTable();
                    }
                    else
                    {
                        dt = new DataTable();
                    }
                }
                else
                {
                    if (dt.Select(" RoomState<>'1' ").Count() > 0)
                    {
                        dt = dt.Select(" RoomState<>'1' ").CopyToDataTable();
                    }
                    else
                    {
                        dt = new DataTable();
                    }
                }
            }
            var ROOMTYPE = new List<RoomStatus>();
            // Every room type of the org yields one group, even when its room list is empty; a
            // room joins the group whose FID equals its FRoomTypeInfo.
            for (int i = 0; i < roomTypes.Rows.Count; i++) //房台类型
            {
                var roomtype = new RoomStatus();
                roomtype.roomTypeid = Convert.ToString(roomTypes.Rows[i]["FID"]);
                roomtype.roomTypeName = Convert.ToString(roomTypes.Rows[i]["FNAME"]);

                var roomlist = new List<RoomStatusInfo>();
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    if (Convert.ToInt32(roomTypes.Rows[i]["FID"]) == Convert.ToInt32(dt.Rows[j]["FRoomTypeInfo"]))
                    {
                        var room = new RoomStatusInfo();

                        room.FID = Convert.ToInt32(dt.Rows[j]["FID"]);
                        room.FNumber = Convert.ToString(dt.Rows[j]["FNumber"]);
                        room.FName = Convert.ToString(dt.Rows[j]["FName"]);
                        room.FUseOrgId = Convert.ToString(dt.Rows[j]["FUseOrgId"]);
                        room.PErsonNum = Convert.ToString(dt.Rows[j]["PErsonNum"]);
                        room.FRoomTypeInfo = Convert.ToString(dt.Rows[j]["FRoomTypeInfo"]);
                        room.FTypeName = Convert.ToString(dt.Rows[j]["FTypeName"]);
                        room.OrderId = Convert.ToString(dt.Rows[j]["OrderId"]);
                        room.OrderType = Convert.ToString(dt.Rows[j]["OrderType"]);
                        room.FMealDate = Convert.ToString(dt.Rows[j]["FMealDate"]);
                        room.FCustomerName = Convert.ToString(dt.Rows[j]["FCustomerName"]);
                        room.RoomState = Convert.ToString(dt.Rows[j]["RoomState"]);
                        roomlist.Add(room);
                    }
                }
                roomtype.roomlist = roomlist;
                ROOMTYPE.Add(roomtype);
            }

            return ROOMTYPE;//房台状态
        }

        /// <summary>
        /// One room type with the rooms of that type, as returned by the getposroomstatus action.
        /// </summary>
        public class RoomStatus
        {
            public string roomTypeid { get; set; }
            public string roomTypeName { get; set; }

            public List<RoomStatusInfo> roomlist { get; set; }
        }
        /// <summary>
        /// One room row of the board. Values are carried as strings except FID, and RoomState is
        /// "0", "1" or "2" as set in GetPosRoomStatus.
        /// </summary>
        public class RoomStatusInfo
        {
            public int FID { get; set; }
            public string FNumber { get; set; }
            public string FName { get; set; }
            public string FUseOrgId { get; set; }
            public string PErsonNum { get; set; }
            public string FRoomTypeInfo { get; set; }
            public string FTypeName { get; set; }
            public string OrderId { get; set; }
            public string OrderType { get; set; }
            public string FMealDate { get; set; }
            public string FCustomerName { get; set; }
            public string RoomState { get; set; }
        }
    }
}
