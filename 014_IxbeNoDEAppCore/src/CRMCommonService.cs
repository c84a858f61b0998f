/*
 * Serves CRM requests by mapping an action name to a read handler, which queries organizations,
 * settlement types, assistant-data entries, package versions, users, areas, holidays or calendar
 * days, and returns the rows wrapped in a ResponseInfo. Process takes the second '/'-separated
 * segment of ActionName and turns any exception from a handler into a failed response that carries
 * the exception message. Most read handlers set Result to whether anything came back. A second
 * group of public methods only builds SqlObject inserts for POS bill food lines and discount
 * snapshots, which the caller runs itself. QueryPOSFlowId reads a journal entry back together with
 * the discount row written under the same flow id and org. A lock-guarded static list of POS flow
 * ids is shared by every instance and thread.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core.CRM;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.Core
{
    public class CRMCommonService : IxbeNo.DE.Contracts.CRM.ICommonService
    {
        /// <summary>
        /// Shared by all requests. Touch it only through AddPosFlowId, RemoveFlowId and
        /// ContainsFlowId, which all lock objLock, because List&lt;T&gt; is not safe for concurrent
        /// writers.
        /// </summary>
        public static List<string> FPosflowId = new List<string>();

        public static HashSet<string> ConsumeFlowId = new HashSet<string>();

        /// <summary>
        /// The one lock object for the three flow-id helpers. It is static, so it serializes
        /// callers across every instance.
        /// </summary>
        private static object objLock = new object();

        public static List<string> PrizeString = new List<string>();

        /// <summary>
        /// 增加此次消费流水ID
        /// </summary>
        /// <param name="id"></param>
        public static void AddPosFlowId(string id)
        {
            lock (objLock)
            {
                // List.Add keeps duplicates, so an id added twice stays present until it has been
                // removed twice.
                FPosflowId.Add(id);
            }
        }

        /// <summary>
        /// 移除此次消费流水ID
        /// </summary>
        /// <param name="id"></param>
        public static void RemoveFlowId(string id)
        {
            lock (objLock)
            {
                // Removes only the first matching entry. An id that is not present is ignored
                // without an error.
                FPosflowId.Remove(id);
            }
        }

        /// <summary>
        /// 是否包含此次消费流水ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool ContainsFlowId(string id)
        {
            lock (objLock)
            {
                // A linear scan, run under the same lock so it never sees a half-finished Add or
                // Remove.
                return FPosflowId.Contains(id);
            }
        }

        public ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            // Starts as a failure, so an unknown action returns Result false with the message set
            // in the default branch.
            ResponseInfo result = new ResponseInfo() { Result = false };
            try
            {
                // Takes the segment after the first '/', e.g. "CRM/GetUser" gives "GetUser".
                // Without a '/', ElementAt throws, and the catch below turns that into a failed
                // response.
                string fun = contactInfo.ActionName.Split('/').ElementAt(1);
                // Lower-cased so action names match whatever their casing.
                switch (fun.ToLower())
                {
                    case "getallshopinfo":
                        return this.GetAllShopInfo(ctx, contactInfo);
                    case "getsettle":
                        return this.GetSettles(ctx, contactInfo);
                    case "getcardtype":
                        return GetCardType(ctx, contactInfo);
                    case "getguestlevel":
                        return this.GetGuestLevel(ctx, contactInfo);
                    case "getcloudversion":
                        return this.GetCloudVersion(ctx, contactInfo);
                    case "getuser":
                        return this.GetCloudUser(ctx, contactInfo);
                    case "area":
                        return this.GetArea(ctx, contactInfo);
                    case "holiday":
                        return this.GetHoliday(ctx, contactInfo);
                    case "calendar":
                        return this.GetCalendar(ctx, contactInfo);
                    default:
                        result.ReturnValue = "未找到对应方法。";
                        break;
                }
            }
            catch (Exception ex)
            {
                // Covers CustomerException thrown by handlers for bad parameters as well as
                // database errors. Each becomes Result false with the exception message as
                // ReturnValue.
                result.Result = false;
                result.ReturnValue = ex.Message;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Ignores the request body and returns every organization with its id, number and
        /// localized name.
        /// </summary>
        private ResponseInfo GetAllShopInfo(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            // The inner join drops organizations that have no name row for locale 2052.
            string sql = @"/*dialect*/ select org.FORGID, org.FNUMBER,  gl.FNAME from T_ORG_ORGANIZATIONS org
inner join T_ORG_ORGANIZATIONS_L gl on gl.FORGID=org.FORGID and gl.FLOCALEID=2052";
            var query = DBUtils.ExecuteDynamicObject(ctx, sql);

            result.ReturnValue = query;
            // True only when at least one row came back. The row collection is returned even when
            // it is empty.
            result.Result = query.Count > 0;
            return result;
        }


        /// <summary>
        /// 获取结算方式
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo GetSettles(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            // Keeps only settlement types with document status 'C' and forbid status 'A'. The left
            // join keeps types that have no localized row, with FNAME null.
            string sql = $@"/*dialect*/ select t.FId, FNUMBER, FNAME,FISSYSPRESET,FDEFWECHATTYPE from T_BD_SETTLETYPE t
							left join T_BD_SETTLETYPE_L tl on tl.FID=t.FID and tl.FLOCALEID=2052
							where t.FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A'
							";
            var query = DBUtils.ExecuteDynamicObject(ctx, sql);
            result.Result = query.Count > 0;
            result.ReturnValue = query;

            return result;
        }

        /// <summary>
        /// Reads the entries of one fixed assistant-data group. GetGuestLevel runs the same query
        /// against a different group id.
        /// </summary>
        private ResponseInfo GetCardType(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            // string.Format gets an interpolated string with no holes or placeholders, so the SQL
            // passes through unchanged. Because the WHERE clause tests entry columns, groups
            // without a matching entry produce no row.
            string sql = string.Format($@"/*dialect*/ 
				select e.FIsSysPreset, e.FEntryId, ISNULL(el.FDATAVALUE, '') FDataValue, ISNULL(el.FDESCRIPTION, '') FDescription,F_JALMEREN_SYSDEFAULTED
				from T_BAS_ASSISTANTDATA t 
				left join T_BAS_ASSISTANTDATAENTRY e on e.FID = t.FID
				left join T_BAS_ASSISTANTDATAENTRY_L el on el.FENTRYID = e.FENTRYID and el.FLOCALEID = 2052
				where t.FID in ('a5e912a75ed143d39d8eb68cb4008208') and e.FDOCUMENTSTATUS='C' and e.FFORBIDSTATUS='A';
			");
            var query = DBUtils.ExecuteDynamicObject(ctx, sql);
            result.ReturnValue = query;
            result.Result = query.Count > 0;
            return result;
        }

        /// <summary>
        /// Same shape as GetCardType: entry id, preset flag, localized value and description, and
        /// the F_JALMEREN_SYSDEFAULTED column for a fixed group.
        /// </summary>
        private ResponseInfo GetGuestLevel(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            string sql = string.Format($@"/*dialect*/ 
				select e.FIsSysPreset, e.FEntryId, ISNULL(el.FDATAVALUE, '') FDataValue, ISNULL(el.FDESCRIPTION, '') FDescription,F_JALMEREN_SYSDEFAULTED
				from T_BAS_ASSISTANTDATA t 
				left join T_BAS_ASSISTANTDATAENTRY e on e.FID = t.FID
				left join T_BAS_ASSISTANTDATAENTRY_L el on el.FENTRYID = e.FENTRYID and el.FLOCALEID = 2052
				where t.FID in ('9d69a3b847634a2dbeec2bea1e8edd88') and e.FDOCUMENTSTATUS='C' and e.FFORBIDSTATUS='A';
			");
            var query = DBUtils.ExecuteDynamicObject(ctx, sql);
            result.ReturnValue = query;
            result.Result = query.Count > 0;
            return result;
        }



        private ResponseInfo GetCloudVersion(Context ctx, ContactInfo contactInfo)
        {
            // Result is true from the start, so this succeeds unless a query throws.
            ResponseInfo result = new ResponseInfo() { Result = true, ReturnValue = string.Empty };
            string sql = @"/*dialect*/select MAX(FVERSION) from T_BOS_INSTALLEDPACKAGE  where FPKGID IN ('K3Cloud_DC_VERSION');";
            // "0" is passed as the default value for the scalar read.
            string version = DBUtils.ExecuteScalar(ctx, sql, "0");
            // Matches every package id that starts with 'K3Cloud CY V' and takes the maximum
            // version among them.
            string sqlCy = @"/*dialect*/select MAX(FVERSION) from T_BOS_INSTALLEDPACKAGE where FPKGID like 'K3Cloud CY V%';";
            string cyVersion = DBUtils.ExecuteScalar(ctx, sqlCy, "0");
            // The base version is the first item of the pair and the CY version the second.
            BoKeyValue<string, string> arr = new BoKeyValue<string, string>(version, cyVersion);
            result.ReturnValue = arr;
            return result;
        }

        private ResponseInfo GetCloudUser(Context ctx, ContactInfo contactInfo)
        {
            // Looks up unforbidden users by org, user id or name fragment. Each returned row
            // carries the user's org ids as one comma-joined string.
            ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            long orgId = 0, userId = 0;
            string name = string.Empty;
            contactInfo.PostData.HandleToken(filter =>
            {
                orgId = filter.GetValue<long>("FOrgId");
                userId = filter.GetValue<long>("FUserId");
                name = filter.GetValue<string>("FName");
            });
            // At least one filter is required. Otherwise a ParameterError CustomerException is
            // thrown, which Process reports as a failed response.
            if (orgId <= 0 && userId <= 0 && string.IsNullOrEmpty(name))
            {
                throw new CustomerException((int)ResponseErrorCode.ParameterError, "");
            }
            // The subquery joins each user's distinct org ids with FOR XML PATH, and STUFF removes
            // the leading comma, e.g. orgs 1 and 5 give "1,5". Users with no org rows get FOrgIds
            // null.
            string sql = @"/*dialect*/
						select u.FUserId ,FName, FIsPOSUser, FIsOrderEmp,  uo.orgs FOrgIds
						from T_SEC_USER u
						left join ( select FUSERID, orgs = stuff((select distinct ','+CONVERT(varchar, FORGID) 
													from T_SEC_USERORG t 
													where t.FUSERID=t2.FUSERID 
													for xml path('')), 1,1,'')
									 from T_SEC_USERORG t2
									 group by t2.FUSERID
						 ) uo on uo.FUSERID = u.FUSERID
						where FFORBIDSTATUS='A' ";
            List<SqlParam> paramList = new List<SqlParam>();
            // orgId and userId are longs, so they are written into the SQL as numbers. Only the
            // name goes through a parameter.
            if (orgId > 0)
            {
                sql += $" and u.FUSERID in (select FUSERID from T_SEC_USERORG where FORGID= {orgId}) ";
            }
            // A positive userId wins over name, and the name filter is ignored in that case. The
            // org filter, when present, combines with either one.
            if (userId > 0)
            {
                sql += $" and u.FUSERID={userId} ";
            }
            else if (!string.IsNullOrEmpty(name))
            {
                sql += " and u.FNAME like @FName ";
                // Wrapped in '%' for a contains match, e.g. "Li" becomes "%Li%".
                paramList.Add(new SqlParam("@FName", KDDbType.String, "%" + name + "%"));
            }
            var query = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, paramList.ToArray());
            result.Result = query.Count > 0;
            result.ReturnValue = query;
            return result;
        }

        /// <summary>
        /// A one-row parameterized insert used by RecordPosBillFoodDetail(PosBillFoodEntry). The $
        /// prefix has no holes, so this is a plain string.
        /// </summary>
        private string posBillFoodSql = $@"	/*dialect*/
							INSERT INTO CRMPosBillFood
										   (FOrgId
										   ,FPosBillId
										   ,FoodId
										   ,FoodName
										   ,FAmt
										   ,FQty)
									 VALUES
										   (@FOrgId
										   ,@FPosBillId
										   ,@FoodId
										   ,@FoodName
										   ,@FAmt
										   ,@FQty);
			";



        /// <summary>
        /// Builds one insert per order-detail item without running any of them. Null orderDetails
        /// yields an empty list.
        /// </summary>
        public List<SqlObject> GetBillFoodSqlObjests(Context ctx, int orgId, int posBillId, JToken orderDetails)
        {
            List<SqlObject> sqlObjs = new List<SqlObject>();
            if (orderDetails != null)
            {
                foreach (var item in orderDetails)
                {
                    PosBillFoodEntry entry = new PosBillFoodEntry();
                    entry.FOrgId = orgId;
                    entry.FPOSBillId = posBillId;
                    // A positive FoodId is used as given. Otherwise the first FOODID of this org
                    // whose FNUMBER equals the item's FoodNo is queried, with 0 as the default.
                    // Example: FoodId 0 and FoodNo "A01" triggers one lookup query for that item.
                    entry.FoodId = item.GetValue<int>("FoodId") > 0 ? item.GetValue<int>("FoodId") : DBUtils.ExecuteScalar<int>(ctx, string.Format($"/*dialect*/ select top 1 FOODID from POS_FOODDEF where FUSEORGID='{orgId}' and FNUMBER=@FoodNo"), 0, new SqlParam("@FoodNo", KDDbType.String, item.Value<string>("FoodNo")));
                    entry.FoodName = item.GetValue<string>("FoodName");
                    entry.FAmt = item.GetValue<decimal>("FAmt");
                    entry.FQty = item.GetValue<decimal>("FQty");
                    sqlObjs.Add(this.RecordPosBillFoodDetail(entry));
                }
            }
            return sqlObjs;
        }

        /// <summary>
        /// Builds a single multi-row insert for all items. Null or empty input returns an SqlObject
        /// with empty SQL text and no parameters.
        /// </summary>
        public SqlObject RecordPosBillFoodDetail(JToken filter, int orgId, int posBillId)
        {
            if (filter == null || filter.Count() <= 0)
            {
                return new SqlObject("", new List<SqlParam>());
            }
            string foodVals = string.Empty;
            List<SqlParam> param = new List<SqlParam>();
            int index = 0;
            foreach (var item in filter)
            {
                // Ids and amounts are written inline, and each name gets its own parameter. Two
                // items give "(10,5,3,@FoodName0,12.5,1),(10,5,7,@FoodName1,8,2),".
                foodVals += string.Format("({0},{1},{2},@FoodName{3},{4},{5}),"
                    , orgId
                    , posBillId
                    , item.GetValue<int>("FoodId")
                    , index
                    , item.GetValue<decimal>("FAmt")
                    , item.GetValue<decimal>("FQty"));
                // The parameter suffix follows index, so it matches the placeholder written just
                // above. A null name is stored as an empty string.
                param.Add(new SqlParam("@FoodName" + index, KDDbType.String, item.GetValue<string>("FoodName") ?? string.Empty));
                index++;
            }
            // Substring drops the trailing comma. Input is known to be non-empty here, so foodVals
            // holds at least one tuple.
            string sql = string.Format($"/*dialect*/INSERT INTO CRMPosBillFood(FOrgId,FPosBillId,FoodId,FoodName,FAmt,FQty) VALUES{foodVals.Substring(0, foodVals.Length - 1)};");
            return new SqlObject(sql, param);
        }

        public SqlObject RecordPosBillFoodDetail(PosBillFoodEntry entry)
        {
            List<SqlParam> param = new List<SqlParam>{
                    new SqlParam("@FOrgId", KDDbType.Int32, entry.FOrgId),
                    new SqlParam("@FPosBillId", KDDbType.Int32, entry.FPOSBillId),
                    new SqlParam("@FoodId", KDDbType.Int32, entry.FoodId),
                    new SqlParam("@FoodName", KDDbType.String, entry.FoodName),
                    new SqlParam("@FAmt", KDDbType.Decimal, entry.FAmt),
                    new SqlParam("@FQty", KDDbType.Decimal, entry.FQty),
                };
            // Every value, the name included, is bound through the parameters declared in
            // posBillFoodSql.
            return new SqlObject(posBillFoodSql, param);
        }

        /// <summary>
        /// Resolves FoodId inside the insert itself by subquery on org and food number. No match
        /// inserts NULL, and more than one match makes SQL Server raise an error for a subquery
        /// returning several values.
        /// </summary>
        public SqlObject RecordPosBillFoodDetail(int orgId, int posBillId, string foodNo, string FoodName, decimal amt, int qty)
        {
            string sql = @"	/*dialect*/
							INSERT INTO CRMPosBillFood
										   (FOrgId
										   ,FPosBillId
										   ,FoodId
										   ,FoodName
										   ,FAmt
										   ,FQty)
									 VALUES
										   (@FOrgId
										   ,@FPosBillId
										   ,(select FOODID from POS_FOODDEF where FUSEORGID=@FOrgId and FNUMBER=@FoodNo) 
										   ,@FoodName
										   ,@FAmt
										   ,@FQty);	";
            List<SqlParam> param = new List<SqlParam>{
                    new SqlParam("@FOrgId", KDDbType.Int32, orgId),
                    new SqlParam("@FPosBillId", KDDbType.Int32, posBillId),
                    new SqlParam("@FoodNo", KDDbType.String, foodNo),
                    new SqlParam("@FoodName", KDDbType.String, FoodName),
                    new SqlParam("@FAmt", KDDbType.Decimal, amt),
                    new SqlParam("@FQty", KDDbType.Decimal, qty),
                };
            return new SqlObject(sql, param);
        }



        /// <summary>
        /// 验证POS单是否有消费菜品信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="posBillId"></param>
        /// <returns></returns>
        public bool IsExistPosBillFood(Context ctx, int orgId, int posBillId)
        {
            // Non-positive ids return false without touching the database.
            if (orgId <= 0 || posBillId <= 0)
            {
                return false;
            }
            string sql = $@"/*dialect*/ select 1 from CRMPosBillFood where FOrgId={orgId} and FPosBillId={posBillId}";
            // "select 1" gives true when at least one food row exists for the bill. The default
            // false covers the no-row case.
            return DBUtils.ExecuteScalar<bool>(ctx, sql, false);

        }

        /// <summary>
        /// Builds an insert that records, per POS flow id, the discount applied to a bill and the
        /// bill amount before and after. QueryPOSFlowId reads these columns back by flow id and
        /// org.
        /// </summary>
        public SqlObject RecordPosBillDiscInfo(string fposflowid, decimal oldPosBillAmt, decimal newPosBillAmt, CardDiscEntity cd)
        {
            string sql = $@"/*dialect*/
					insert into T_CRM_POSBILLDISCINFO(FPOSFLOWID, FOrgId, FDiscKind, HasRate, FDiscPrefSchemeId, FDiscStyle, FDiscRate, FDiscInfo,oldPosBillAmt, newPosBillAmt)
								values(@FPOSFLOWID, @FOrgId, @FDiscKind, @HasRate, @FDiscPrefSchemeId, @FDiscStyle, @FDiscRate, @FDiscInfo, @oldPosBillAmt, @newPosBillAmt);";
            List<SqlParam> param = new List<SqlParam>()
            {
                new SqlParam("@FPOSFLOWID", KDDbType.String, fposflowid),
                new SqlParam("@FOrgId", KDDbType.Int32, cd.FOrgId),
                new SqlParam("@FDiscKind", KDDbType.String, cd.FDiscKind),
                new SqlParam("@HasRate", KDDbType.Boolean, cd.HasRate),
                new SqlParam("@FDiscPrefSchemeId", KDDbType.Int32, cd.FDiscPrefSchemeID),
                new SqlParam("@FDiscStyle", KDDbType.String, cd.FDiscStyle),
                 new SqlParam("@FDiscRate", KDDbType.String, cd.FDiscRate),
                 new SqlParam("@FDiscInfo", KDDbType.String, KDObjectConverter.SerializeObject(cd.FDiscInfo)),
                 new SqlParam("@oldPosBillAmt", KDDbType.Decimal, oldPosBillAmt),
                 new SqlParam("@newPosBillAmt", KDDbType.Decimal, newPosBillAmt),
            };
            return new SqlObject(sql, param);
        }

        /// <summary>
        /// 根据POS流水号查询POS单详情
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        public ResponseInfo QueryPOSFlowId(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            string fposflowid = string.Empty;
            int forgid = 0;
            contactInfo.PostData.HandleToken(filter =>
            {
                fposflowid = filter.GetValue<string>("FPOSFlowId");
                forgid = filter.GetValue<int>("FOrgId");
            });
            // A missing flow id or a non-positive org returns a plain failure with no exception,
            // unlike GetCloudUser and GetArea.
            if (string.IsNullOrEmpty(fposflowid) || forgid <= 0)
            {
                return result;
            }
            // Left joins keep the journal row even without discount, guest or card data, and those
            // columns come back null. {0} is filled with forgid by string.Format, while the flow
            // id is bound as a parameter.
            string sql = @"/*dialect*/
						select  t.FOrgId, t.FPOSFlowId, t.FPOSBillId, t.FPOSBillNo, t.FBillTypeId,t.FBillNo, t.FGuestId,g.FNUMBER as FGuestNo,
						 gl.FNAME as FGuestName,  FGuestCardId,FCardNumber,
						 gc.FCARDTYPEID FGuestCardType, bl.FDATAVALUE FGuestCardName, 
						t.FDirectionId,
						t.FLastCurrentBalance, t.FLastPrincipalBalance, t.FLastPresentBalance,
						t.FLastAccumulativeTotalScore,FLastTotalScore,FLastUsableTotalScore,t.fprincipalbalance,t.fpresentbalance,
						FPOINTDECIMAL as fconsumescore,t.fusabletotalscore,
						 t.FDate, t.FShopDay,  t.FPOSBillAmt,
						 pd.HasRate, pd.FDiscKind, pd.FDiscStyle, pd.FDiscRate, pd.FDiscInfo, OldPosBillAmt, NewPosbillAmt	, t.FWaiter
						from T_CRM_CARDJOURNALACCOUNT t
						left join T_CRM_POSBILLDISCINFO pd on pd.FPOSFLOWID = t.FPOSFLOWID and Pd.FORGID=t.FORGID
						left join T_CRM_GUEST g on g.FID = t.FGUESTID 
						left join T_CRM_GUEST_L gl on gl.FID = t.FGUESTID and gl.FLOCALEID=2052
						left join T_CRM_GUESTCARD gc on gc.FID = t.FGUESTCARDID
						left join T_BAS_ASSISTANTDATAENTRY_L bl on bl.FENTRYID = gc.FCARDTYPEID and bl.FLOCALEID=2052
						where t.FPOSFLOWID=@FPOSFlowId and t.FORGID={0} ;";
            var query = DBUtils.ExecuteDynamicObject(ctx, string.Format(sql, forgid), null, null, CommandType.Text, new SqlParam("@FPOSFlowId", KDDbType.String, fposflowid));
            result.Result = query.Count > 0;
            result.ReturnValue = query;
            return result;
        }

        /// <summary>
        /// 根据地区等级的id获取传入的地区的下一级地区
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo GetArea(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            int type = 0;
            int parentId = 0;
            string codingId = string.Empty;
            contactInfo.PostData.HandleToken(filter =>
            {
                type = filter.GetValue<int>("FType");
                parentId = filter.GetValue<int>("FParentId");
            });
            // Both values are required. Otherwise a ParameterError CustomerException is thrown.
            if (type <= 0 || parentId <= 0)
            {
                throw new CustomerException((int)ResponseErrorCode.ParameterError, "");
            }
            // Types 1, 2 and 3 each select one fixed area-type id. Any other positive type leaves
            // codingId empty.
            if (type == 1)
            {
                //省
                codingId = "005056944621b40511e3ae741eea45e3";

            }
            else if (type == 2)
            {
                //市
                codingId = "005056944621b40511e3ae743f4229a2";
            }
            else if (type == 3)
            {
                //区
                codingId = "005056944621b40511e3ae7448573af3";
            }

            // Joins every child area of parentId into one string: per area its detail id, parent
            // id and name, with areas separated by ';'. STUFF removes the leading separator, e.g.
            // "12,3,NameA;13,3,NameB".
            string sql = string.Format($@"/*dialect*/  select stuff(( select  ';' +cast(e.FDETAILID as varchar),+',', cast(e.FPARENTID as varchar)+','+ cast(el.FDATAVALUE as varchar)
								  from T_ECC_LOGISTICSAREADETAIL e
								left join T_ECC_LOGISTICSAREADETAIL_L el on e.FDETAILID = el.FDETAILID
								 where FTYPEID in ('{codingId}')
								 and FPARENTID={parentId} and el.FLOCALEID=2052
								  for xml path('')), 1, 1, '')");

            string areaDetails = DBUtils.ExecuteScalar<string>(ctx, sql, string.Empty);
            // No child areas gives an empty string and Result false.
            result.Result = !string.IsNullOrEmpty(areaDetails);
            result.ReturnValue = areaDetails;
            return result;
        }


        /// <summary>
        /// 获取假日
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo GetHoliday(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            string date = string.Empty;
            contactInfo.PostData.HandleToken(filter =>
            {
                date = filter.GetValue<string>("Date");
            });
            // Reads at most one row from the work-day table, so the loop below runs at most once.
            string sql = $@"/*dialect*/ SELECT top 1 FDate,FDateName,FIsWorkDay,FREMARK FROM T_JALMEREN_WorkDay ";
            if (string.IsNullOrEmpty(date))
            {
                // Style 120 cut to CHAR(10) gives today's date as yyyy-mm-dd on the database
                // server.
                sql += $@" where FDate = CONVERT(CHAR(10), GETDATE(), 120)";
            }
            else
            {
                DateTime dtParse;
                // An unparseable date returns a failure message rather than throwing.
                if (!DateTime.TryParse(date, out dtParse))
                {
                    result.Result = false;
                    result.ReturnValue = "不是有效的日期格式！";
                    return result;
                }

                sql += $@" where FDate = '{date}'";
            }

            using (IDataReader oRead = DBUtils.ExecuteReader(ctx, sql))
            {
                while (oRead.Read())
                {
                    // The date is normalized to yyyy-MM-dd, followed by work-day flag, date name
                    // and remark, in that order. No row leaves Result false.
                    var bt = new BtKeyValue<string, object, object, object>(Convert.ToDateTime(oRead["FDate"]).ToString("yyyy-MM-dd"), oRead["FIsWorkDay"], oRead["FDateName"], oRead["FREMARK"]);
                    result.Result = true;
                    result.ReturnValue = bt;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取农历
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo GetCalendar(Context ctx, ContactInfo contactInfo)
        {
            // Returns one ChineseCalendar per requested day. A valid endDate has priority, then
            // startDateAddDays, then the start day alone.
            ResponseInfo result = new ResponseInfo() { Result = false };
            List<ChineseCalendar> calendar = new List<ChineseCalendar>();
            string start = string.Empty, end = string.Empty;
            int addDays = 0;
            contactInfo.PostData.HandleToken(filter =>
            {
                start = filter.GetValue<string>("startDate");
                end = filter.GetValue<string>("endDate");
                addDays = filter.GetValue<int>("startDateAddDays");
            });
            // startDate is required. A missing or unparseable value returns a message with Result
            // false.
            if (string.IsNullOrEmpty(start))
            {
                result.ReturnValue = "请提供参数：startDate";
                return result;
            }

            DateTime dtStart;
            if (!DateTime.TryParse(start, out dtStart))
            {
                result.ReturnValue = string.Format("参数startDate({0})格式错误！", start);
                return result;
            }

            DateTime dtEnd;
            // Inclusive range. An endDate before startDate produces an empty list that is still
            // reported as success. An unparseable endDate silently falls through to the next
            // branches.
            if (!string.IsNullOrEmpty(end) && DateTime.TryParse(end, out dtEnd) == true)
            {
                for (DateTime dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1))
                {
                    var obj = new ChineseCalendar(dt);

                    calendar.Add(obj);
                }
            }
            else if (addDays > 0)
            {
                // Inclusive of both ends, e.g. addDays 2 gives three days: start, start+1 and
                // start+2.
                for (int i = 0; i <= addDays; i++)
                {
                    var obj = new ChineseCalendar(dtStart.AddDays(i));
                    calendar.Add(obj);
                }
            }
            else
            {
                // With no usable endDate and a non-positive addDays, only the start day is
                // returned.
                var obj = new ChineseCalendar(dtStart);
                calendar.Add(obj);
            }

            result.Result = true;
            result.ReturnValue = calendar;
            return result;
        }

    }
}
