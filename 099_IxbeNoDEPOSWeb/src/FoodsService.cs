/*
 * Serves a POS client with a catering store's master data: foods with their combo parts,
 * electronic price-tag codes, organizations, departments, food kinds, groups, feels, rooms and
 * their types, states and floors, settlement types and print servers. It also stores turn-end
 * count rows. Process and GetData each pick a handler from the request's action name and put the
 * result or an error message into a ResponseInfo. Each query method builds SQL against the user's
 * locale, runs it through DBUtils and maps every row into an anonymous object, with a default for
 * each column read back as null. Free-form filter text goes through CheckFilterString before it is
 * appended to a WHERE clause. The insert methods catch their own database errors and return false,
 * and the dispatchers turn that into a failure message.
 */
using Kingdee.BOS;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Kingdee.BOS.Log;
using IxbeNo.DE.App.Core;
using Kingdee.BOS.JSON;
using System.Collections.Generic;
using System.Transactions;
using Kingdee.BOS.Orm.DataEntity;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.App;


namespace IxbeNo.DE.POS.Web
{
    /// <summary>
    /// Keeps no per-request state in instance fields; the service objects below are static, so
    /// every instance and every concurrent request shares them.
    /// </summary>
    public class FoodsService : IFoodsService
    {
        private const string NetCtrlCode = "44dde5a4-9555-4063-a294-52b87ee1f0e5";



        /// <summary>
        /// Helper services created once when the type is initialized and shared by all callers;
        /// cardJournalService supplies the combo rows for the FOODCOMBINE action of GetData.
        /// </summary>
        private static CommonService common = new CommonService();
        private static CardJournalService cardJournalService = new CardJournalService();
        private static ConvertIntegralService convertInteger = new ConvertIntegralService();
        private static AgreeManageService agreeManageService = new AgreeManageService();
        private static NetWorkCtrlService netWorkCtrl = new NetWorkCtrlService();

        // 现金金额为0, 兑换金额为0, 兑换积分为0
        private static JSONObject CONVERTNULLOBJ = null;

        /// <summary>
        /// A static constructor runs once, before the type is first used, so the null check always
        /// finds null and the object is built exactly once. It holds three keys whose casing
        /// differs: fcashamount, FConvertAmount and FCashConvertIntegral.
        /// </summary>
        static FoodsService() {
            if (CONVERTNULLOBJ == null) {
                CONVERTNULLOBJ = new JSONObject();
                CONVERTNULLOBJ.Add("fcashamount", 0);
                CONVERTNULLOBJ.Add("FConvertAmount", 0);
                CONVERTNULLOBJ.Add("FCashConvertIntegral", 0);
            }
        }


        // 构建收其卡储值返回数据
        private static JSONObject BuildReceiveNoteReturnValue(object cardInfo, object receiveInfo) {
            // Wraps the card record and the receive result under the keys FCardInfo and
            // FReceiveInfo, storing both values as passed.
            var returnValue = new JSONObject();
            returnValue.Add("FCardInfo", cardInfo);
            returnValue.Add("FReceiveInfo", receiveInfo);
            return returnValue;
        }


        // 构建消费成功返回数据
        private static JSONObject BuildConsumeReturnValue(object cardInfo, object creditInfo) {
            // Same shape as BuildReceiveNoteReturnValue, except the second value goes under
            // FCreditInfo.
            var returnValue = new JSONObject();
            returnValue.Add("FCardInfo", cardInfo);
            returnValue.Add("FCreditInfo", creditInfo);
            return returnValue;
        }

        // 构建折扣信息返回数据
        private static JSONObject BuildDiscInfo(object cardId, object discCollection) {
            // Pairs a guest card id with its discount collection under FGuestCardID and FDiscInfo.
            var returnValue = new JSONObject();
            returnValue.Add("FGuestCardID", cardId);
            returnValue.Add("FDiscInfo", discCollection);
            return returnValue;
        }

        // 校验过滤条件，只允许条件表达式
        private static string CheckFilterString(string filterString) {
            if (!string.IsNullOrEmpty(filterString) && Regex.IsMatch(filterString,
                @";|--|/\*|\*/|\b(insert|update|delete|drop|alter|create|truncate|exec|execute|merge|grant|revoke|shutdown|waitfor|union|declare)\b",
                RegexOptions.IgnoreCase)) {
                // This is a plain Exception, so Process reports its message through
                // BuildExceptionMessage and GetData puts the message text straight into
                // ReturnValue.
                throw new Exception("过滤条件包含不允许的内容！");
            }
            return filterString;
        }
        public ResponseInfo Process(Context ctx, ContactInfo contactInfo) {
            // Result starts as true, and only a failing branch or a catch sets it to false.
            var res = new ResponseInfo { Result = true };
            // Holds the boolean outcome of the two insert actions; no other branch uses it.
            var retsult = false;
            try {
                var goPost = contactInfo.PostData;
                // All dispatch happens inside the callback handed to HandleToken. The filter it
                // supplies is the JToken the handlers read their request fields from.
                goPost.HandleToken(filter =>
                {
                    // Takes the second slash-separated segment of the action name and lowercases
                    // it, so "Foods/GetFoodsInfo" selects "getfoodsinfo". A name without a slash
                    // has no element at index 1, so ElementAt throws and the general catch below
                    // reports the failure.
                    switch (contactInfo.ActionName.Split('/').ElementAt(1).ToLower()) {                       
                        case "getfoodsinfo":
                            // OrgId and FoodId are read as int and widened to long. GetFoodsInfo
                            // treats an OrgId of 0 or less and a FoodId of 0 as "no restriction"
                            // on that field.
                            res.ReturnValue = this.GetFoodsInfo(ctx, filter.GetValue<int>("OrgId"), filter.GetValue<int>("FoodId"), filter.GetValue<string>("FilterString"));
                            break;
                        case "getfoodstaginfo":
                            // Same filters as getfoodsinfo. GetFoodsTagInfo also adds a tag code
                            // and tag URL to each food, and it fails when the tag URL parameter is
                            // not configured.
                            res.ReturnValue = this.GetFoodsTagInfo(ctx, filter.GetValue<int>("OrgId"), filter.GetValue<int>("FoodId"), filter.GetValue<string>("FilterString"));
                            break;

                        case "getorginfo":
                            // Returns every organization; no org filter is read from the request.
                            res.ReturnValue = this.GetOrgInfo(ctx);
                            break;

                        case "getfoodkind":
                            res.ReturnValue = this.GetFoodKind(ctx, filter.GetValue<int>("OrgId"));
                            break;

                        case "getfoodgroup":
                            res.ReturnValue = this.GetFoodGroup(ctx, filter.GetValue<int>("OrgId"));
                            break;

                        case "getfoodfeel":
                            res.ReturnValue = this.GetFoodFeels(ctx, filter.GetValue<int>("OrgId"));
                            break;

                        case "getroomtype":
                            res.ReturnValue = this.GetRoomType(ctx, filter.GetValue<int>("OrgId"));
                            break;

                        case "getroomstate":
                            // Room states are not limited to an organization, so no OrgId is read.
                            res.ReturnValue = this.GetRoomState(ctx);
                            break;

                        case "getroomsinfo":
                            res.ReturnValue = this.GetRooms(ctx, filter.GetValue<int>("OrgId"));
                            break;

                        case "getblnctype":
                            res.ReturnValue = this.GetBlncType(ctx, filter.GetValue<int>("OrgId"));
                            break;

                        case "inserttrunendtable":
                            // The insert method catches its own database errors and returns false,
                            // so failures show up here as a false result rather than as an
                            // exception.
                            retsult = InsertPOSTrunEndTableCount(ctx, filter);
                            // The success text is set first and overwritten by the failure text
                            // whenever the insert did not report an affected row.
                            res.ReturnValue = "插入数据成功！";
                            if (!retsult) {
                                res.Result = false;
                                res.ReturnValue = "插入数据失败！请检查数据格式是否正确，是否主键重复！";
                            }
                            break;
                        case "inserttrunenddata":
                            // Mirrors inserttrunendtable for the amount totals table, with the
                            // same success and failure messages.
                            retsult = InsertPOSTrunEndDataCount(ctx, filter);
                            res.ReturnValue = "插入数据成功！";
                            if (!retsult) {
                                res.Result = false;
                                res.ReturnValue = "插入数据失败！请检查数据格式是否正确，是否主键重复！";
                            }
                            break;
                        case "getprintinfo":
                            // Returns only print servers that are enabled and audited for the
                            // given organization.
                            res.ReturnValue = this.GetPrintInfo(ctx, filter.GetValue<int>("OrgId"));
                            break;
                        case "getisnotchainorginfo":
                            // Takes no request fields; the organization filter is fixed inside the
                            // query.
                            res.ReturnValue = this.GetIsNotChainOrganizationInfo(ctx);
                            break;
                        case "getotoconfiginfo":                            
                            // Unlike the other branches, this replaces the whole response object,
                            // so both Result and ReturnValue come from GetOTOConfigInfo. The
                            // lambda captures res, so the new object is what this method returns.
                            // When a parameter is missing, GetOTOConfigInfo rethrows, and if the
                            // exception reaches the catches below, they rebuild the failure
                            // response here.
                            res = this.GetOTOConfigInfo(ctx);
                            break;
                        default:
                            res.Result = false;
                            // An unrecognized action is answered with message code 303 and Result
                            // false; no exception is raised.
                            res.ReturnValue = MessageHelper.BuildMessage(303, "");
                            break;
                    }
                });
            }
            catch (CustomerException e) {
                // CustomerException carries its own errorCode, which is turned into the client
                // message. The serialized request is logged along with the exception.
                Logger.Error("FoodsServiceError", KDObjectConverter.SerializeObject(contactInfo), e);
                res.Result = false;
                res.ReturnValue = MessageHelper.BuildMessage(e.errorCode, "");
            }
            catch (Exception e) {
                // Any other exception is logged the same way, and its raw message is wrapped as an
                // exception message.
                Logger.Error("FoodsServiceError", KDObjectConverter.SerializeObject(contactInfo), e);
                res.Result = false;
                res.ReturnValue = MessageHelper.BuildExceptionMessage(e.Message);
            }
            return res;
        }






        /// <summary>
        /// Second dispatcher, keyed by the whole action name in upper case, so "foodsinfo" and
        /// "FoodsInfo" both select FOODSINFO. Exceptions here are not logged: the message text
        /// becomes ReturnValue, and Result is set to false.
        /// </summary>
        public ResponseInfo GetData(Context ctx, ContactInfo contactInfo) {
            var retsult = false;
            var res = new ResponseInfo { Result = true };
            try {
                var goPost = contactInfo.PostData;
                goPost.HandleToken(filter =>
                {
                   

                    // Unlike Process, the action name is not split on '/', so "Foods/FOODSINFO"
                    // would match no case.
                    var actionName = contactInfo.ActionName.ToUpper();
                    switch (actionName) {                                              
                        case "FOODCOMBINE":
                            // Delegates to the shared cardJournalService and casts its result. If
                            // that result is not a List<object>, the cast throws and the catch
                            // reports the failure.
                            res.ReturnValue = (List<object>)cardJournalService.GetFoodCombineInfo(ctx, filter.GetValue<int>("FoodId"));
                            break;
                        case "FOODSINFO":
                            // Uses the batch variant, which fetches combo rows for all matched
                            // foods in one query and applies no organization filter.
                            res.ReturnValue = this.GetFoodsInfo_old(ctx,  filter.GetValue<int>("FoodId"), filter.GetValue<string>("FilterString"));
                            break;
                        case "ORGINFO":
                            res.ReturnValue = this.GetOrgInfo(ctx);
                            break;
                        case "DEPTID":
                            // Department lookup is only reachable through this dispatcher; Process
                            // has no matching action.
                            res.ReturnValue = this.GetDeptIdInfo(ctx);
                            break;                      
                        case "FOODKIND":
                            res.ReturnValue = this.GetFoodKind(ctx, filter.GetValue<int>("OrgId"));
                            break;

                        case "FOODGROUP":
                            res.ReturnValue = this.GetFoodGroup(ctx, filter.GetValue<int>("OrgId"));
                            break;

                        case "FOODFEEL":
                            res.ReturnValue = this.GetFoodFeels(ctx, filter.GetValue<int>("OrgId"));
                            break;

                        case "ROOMTYPE":
                            res.ReturnValue = this.GetRoomType(ctx, filter.GetValue<int>("OrgId"));
                            break;

                        case "ROOMSTATE":
                            res.ReturnValue = this.GetRoomState(ctx);
                            break;

                        case "ROOMSINFO":
                            res.ReturnValue = this.GetRooms(ctx, filter.GetValue<int>("OrgId"));
                            break;
                        
                        case "TRUNENDTABLE":
                            // Same insert and the same messages as the inserttrunendtable action
                            // in Process, under a different action name.
                            retsult = InsertPOSTrunEndTableCount(ctx, filter);
                            res.ReturnValue = "插入数据成功！";
                            if (!retsult) {
                                res.Result = false;
                                res.ReturnValue = "插入数据失败！请检查数据格式是否正确，是否主键重复！";
                            }
                            break;

                        case "TRUNENDDATA":
                            retsult = InsertPOSTrunEndDataCount(ctx, filter);
                            res.ReturnValue = "插入数据成功！";
                            if (!retsult) {
                                res.Result = false;
                                res.ReturnValue = "插入数据失败！请检查数据格式是否正确，是否主键重复！";
                            }
                            break;
                        default:
                            // An unknown action leaves Result true and ReturnValue unset, unlike
                            // Process, which answers with a failure message.
                            break;


                    }
                });
            }
            catch (Exception ex) {
                res.Result = false;
                res.ReturnValue = ex.Message;
            }
            return res;
        }

        /// <summary>
        /// The switch has only a default branch, so every action gets Result true and no
        /// ReturnValue.
        /// </summary>
        public ResponseInfo PostData(Context ctx, ContactInfo contactInfo) {           
            var res = new ResponseInfo { Result = true };

            var actionName = contactInfo.ActionName.ToUpper();
            switch (actionName) {               
                default:
                    break;
            }
            return res;
        }

        /// <summary>
        /// Fetches combo rows for many foods at once. It writes the ids into a session temporary
        /// table, bulk loads them, and inner joins POS_FoodCombine against that table. A food id
        /// listed twice produces two temp rows, and the join then repeats that food's combo rows
        /// once per copy.
        /// </summary>
        public List<object> GetFoodCombineInfo_old(Context ctx,List<long> foodIdList)
        {
            DynamicObjectCollection guerydo = null;
            var results = new List<object>();

            // The temp table creation, the bulk insert and the select run inside one
            // KDTransactionScope with Required, so they join any ambient transaction rather than
            // each running separately.
            using (new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
            {
                // The session table has a single non-null bigint column, matching the long-typed
                // DataColumn below.
                var tableDefine = "( FOODID bigint NOT NULL)";
                var tableName = DBUtils.CreateSessionTemplateTable(ctx, "POS_FOODIDS", tableDefine);
                // The DataTable is named after the table name returned by DBUtils, and BulkInserts
                // receives this named DataTable.
                var foodIdTable = new DataTable(tableName);
                var foodIdColumn = new DataColumn("FOODID", typeof(long));
                foodIdTable.Columns.Add(foodIdColumn);
                foreach (var fId in foodIdList)
                {
                    var newRow = foodIdTable.NewRow();
                    newRow["FOODID"] = fId;
                    foodIdTable.Rows.Add(newRow);
                }
                // The ids must be in the temp table before the select, because the INNER JOIN
                // keeps only combo rows whose FOODID appears there.
                DBUtils.BulkInserts(ctx, foodIdTable);
                // Subquery b resolves each component food (FOGNO) to its number, price and locale
                // name. Because b is left joined, a component with no food definition still
                // appears, with an empty name and a zero price from isnull.
                var strSql = string.Format(@"SELECT FENTRYID,isnull(FOGNO,0) FOGNO,isnull(b.FNUMBER,'') FNUMBER,isnull(FNAME,'') FNAME,isnull(b.FPRICE,0) FPRICE,
                                            isnull(QTY,0) QTY,isnull(AMT,0) AMT,isnull(pf.FOODID,0) FOODID,isnull(SELECTQTY,0) SELECTQTY,isnull(MUTEXGROUP,0) MUTEXGROUP,isnull(ISSELECT,'0') ISSELECT 
                                            FROM POS_FoodCombine pf
                                         INNER JOIN {0} T ON PF.FOODID = T.FOODID
                                        LEFT JOIN (SELECT a.FOODID,isnull(a.FNUMBER,'') FNUMBER,isnull(a.FPRICE,0) FPRICE,isnull(al.FNAME,'') FNAME FROM POS_FOODDEF a LEFT JOIN POS_FOODDEF_l al ON a.FOODID=al.FOODID and al.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @" ) b ON pf.FOGNO=b.FOODID", tableName);
                guerydo = DBUtils.ExecuteDynamicObject(ctx, strSql);
            }
            // A null result yields an empty list instead of an exception.
            if (guerydo == null)
                return results;

            foreach (var row in guerydo)
            {
                // FENTRYID has no fallback, so it must be present and numeric or long.Parse
                // throws. Every other field falls back to zero or an empty string when the row
                // value is null.
                var obj = new
                {
                    FENTRYID = long.Parse(row["FENTRYID"].ToString()),
                    FOGNO = long.Parse(row["FOGNO"] == null ? "0" : row["FOGNO"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    FPRICE = double.Parse(row["FPRICE"] == null ? "0" : row["FPRICE"].ToString()),
                    QTY = double.Parse(row["QTY"] == null ? "0" : row["QTY"].ToString()),
                    AMT = double.Parse(row["AMT"] == null ? "0" : row["AMT"].ToString()),
                    FOODID = long.Parse(row["FOODID"] == null ? "0" : row["FOODID"].ToString()),
                    SELECTQTY = double.Parse(row["SELECTQTY"] == null ? "0" : row["SELECTQTY"].ToString()),
                    MUTEXGROUP = long.Parse(row["MUTEXGROUP"] == null ? "0" : row["MUTEXGROUP"].ToString()),
                    ISSELECT = row["ISSELECT"] == null ? "" : row["ISSELECT"].ToString(),
                };

                results.Add(obj);

            }
            return results;
        }

        /// <summary>
        /// Returns foods with their combo parts attached. A FOODTYPE 3 food is priced at its own
        /// price plus the sum of its combo amounts: a base price of 10 with combo AMT values of 5
        /// and 3 gives FPRICE 18. ISREVOKED is computed as 0 only when the food is enabled ('A'),
        /// audited ('C') and not revoked ('0'); any other combination gives 1.
        /// </summary>
        public List<object> GetFoodsInfo_old(Context ctx, long foodid, string FilterString)
        {
            var strSql = string.Format(@"SELECT a.FOODID,isnull(a.FOODTYPE,3) FOODTYPE,isnull(a.FNUMBER,'') FNUMBER,
                                    FPRICE = case when a.FOODTYPE = 3 then ( select SUM(isnull(pf.AMT,0))+a.FPRICE from POS_FoodCombine pf where pf.FOODID = a.FOODID ) else a.FPRICE end,
                                    isnull(al.FNAME,'') FNAME,isnull(a.KINDNO,0) KINDNO,isnull(a.FUSEORGID,0) FUSEORGID,isnull(a.FFOODGROUP,0) FFOODGROUP, 
                                    isnull(a.FOODCODE,'') FOODCODE,isnull(a.BARDCODE,'') BARDCODE,
                                    (case when (a.FFORBIDSTATUS='A' AND a.FDOCUMENTSTATUS = 'C' AND a.ISREVOKED = '0') THEN 0 ELSE 1 end) ISREVOKED,
                                    isnull(a.ISDISALE,'0') ISDISALE, isnull(a.FUnit,0) FUnit,
                                    ISNULL(FK.FNUMBER,'') KIND_FNUMBER ,isnull(un.FNAME,'') FUNITNAME, A.FMATERIALBARCODE
                                FROM POS_FOODDEF a 
                                LEFT JOIN POS_FOODDEF_l al ON a.FOODID=al.FOODID and al.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @"
                                LEFT JOIN POS_FOODKIND FK ON a.KINDNO=FK.FID 
                                LEFT JOIN T_BD_UNIT_L un ON a.FUnit=un.FUNITID and un.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + "");
            // With a nonzero foodid, the query is limited to that food and to names in the user's
            // locale, and any filter is joined with AND. With foodid 0, the filter alone forms the
            // WHERE clause.
            if (foodid != 0)
            {
                strSql = strSql + " where al.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + " and a.FOODID= " + foodid + "";
                if (FilterString != "")
                {
                    strSql = strSql + " and " + CheckFilterString(FilterString) + "";
                }
            }
            else
            {
                // With foodid 0 and an empty FilterString, no WHERE clause is added, so every food
                // in every organization is returned.
                if (FilterString != "")
                {
                    strSql = strSql + " where " + CheckFilterString(FilterString) + "";
                }
            }

            var results_combine = new List<object>();
            var results = new List<object>();
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql);
            // The combo lookup only runs when foods were found, so no temp table is created for an
            // empty result.
            if (querydo.Any())
            {
                results_combine = GetFoodCombineInfo_old(ctx,
               querydo.Select(x=> Convert.ToInt64(x["FOODID"])).ToList());
            }           

            foreach (var row in querydo)
            {
                // Collects this food's combo rows from the batch result fetched above.
                var myfoodCombine_sub = new List<object>();

                // Reads the FOODID property of each anonymous combo object through reflection and
                // compares string forms, so food 101 collects every combo row whose FOODID is 101.
                // The whole combo list is scanned once per food, so the cost grows with foods
                // times combo rows.
                for (var i = 0; i < results_combine.Count; i++)
                {
                    if (row["FOODID"].ToString() == results_combine[i].GetType().GetProperty("FOODID").GetValue(results_combine[i], null).ToString())
                    {
                        myfoodCombine_sub.Add(results_combine[i]);
                    }
                }

                // EATTYPE is a constant 1 that appears only in this older result shape, and
                // FCOMBINE holds the combo rows matched above.
                var obj = new
                {
                    FOODID = long.Parse(row["FOODID"].ToString()),
                    FOODTYPE = long.Parse(row["FOODTYPE"] == null ? "1" : row["FOODTYPE"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FPRICE = double.Parse(row["FPRICE"] == null ? "0" : row["FPRICE"].ToString()),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    KINDNO = long.Parse(row["KINDNO"] == null ? "0" : row["KINDNO"].ToString()),
                    FUSEORGID = long.Parse(row["FUSEORGID"] == null ? "0" : row["FUSEORGID"].ToString()),
                    FFOODGROUP = long.Parse(row["FFOODGROUP"] == null ? "0" : row["FFOODGROUP"].ToString()),
                    FOODCODE = row["FOODCODE"] == null ? "" : row["FOODCODE"].ToString(),
                    BARDCODE = row["BARDCODE"] == null ? "" : row["BARDCODE"].ToString(),
                    ISREVOKED = row["ISREVOKED"] == null ? "0" : row["ISREVOKED"].ToString(),
                    ISDISALE = row["ISDISALE"] == null ? "" : row["ISDISALE"].ToString(),
                    EATTYPE = 1,
                    FKIND_FNUMBER = row["KIND_FNUMBER"] == null ? "" : row["KIND_FNUMBER"].ToString(),
                    FUnit = long.Parse(row["FUnit"] == null ? "0" : row["FUnit"].ToString()),
                    FUNITNAME = row["FUNITNAME"] == null ? "" : row["FUNITNAME"].ToString(),
                    FCOMBINE = myfoodCombine_sub,
                    FMATERIALBARCODE = row["FMATERIALBARCODE"] == null ? "" : row["FMATERIALBARCODE"].ToString(),
                };
                results.Add(obj);
            }
            return results;
        }
        /// <summary>
        /// Returns the combo lines of one food, each with its component's number, locale name and
        /// price. A foodid of 0 adds no WHERE clause and returns the combo lines of every food.
        /// </summary>
        public List<object> GetFoodCombineInfo(Context ctx, long foodid)
        {
            var strSql = string.Format(@"SELECT FENTRYID,isnull(FOGNO,0) FOGNO,isnull(b.FNUMBER,'') FNUMBER,isnull(FNAME,'') FNAME,isnull(b.FPRICE,0) FPRICE,
	                                    isnull(QTY,0) QTY,isnull(AMT,0) AMT,isnull(pf.FOODID,0) FOODID,isnull(SELECTQTY,0) SELECTQTY,isnull(MUTEXGROUP,0) MUTEXGROUP,isnull(ISSELECT,'0') ISSELECT FROM POS_FoodCombine pf
                                        LEFT JOIN (SELECT a.FOODID,isnull(a.FNUMBER,'') FNUMBER,isnull(a.FPRICE,0) FPRICE,isnull(al.FNAME,'') FNAME FROM POS_FOODDEF a LEFT JOIN POS_FOODDEF_l al ON a.FOODID=al.FOODID and al.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @" ) b ON pf.FOGNO=b.FOODID
                                       ");
            // Only a nonzero id restricts the query; negative ids are still applied as a filter.
            if (foodid != 0)
            {
                strSql = strSql + " where pf.FOODID= " + foodid + "";
            }
            var results = new List<object>();
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql);
            foreach (var row in querydo)
            {

                var obj = new
                {
                    FENTRYID = long.Parse(row["FENTRYID"].ToString()),
                    FOGNO = long.Parse(row["FOGNO"] == null ? "0" : row["FOGNO"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    FPRICE = double.Parse(row["FPRICE"] == null ? "0" : row["FPRICE"].ToString()),
                    QTY = double.Parse(row["QTY"] == null ? "0" : row["QTY"].ToString()),
                    AMT = double.Parse(row["AMT"] == null ? "0" : row["AMT"].ToString()),
                    FOODID = long.Parse(row["FOODID"] == null ? "0" : row["FOODID"].ToString()),
                    SELECTQTY = double.Parse(row["SELECTQTY"] == null ? "0" : row["SELECTQTY"].ToString()),
                    MUTEXGROUP = long.Parse(row["MUTEXGROUP"] == null ? "0" : row["MUTEXGROUP"].ToString()),
                    ISSELECT = row["ISSELECT"] == null ? "" : row["ISSELECT"].ToString(),
                };
                results.Add(obj); ;
            }
            return results;
        }

        /// <summary>
        /// Returns foods of one organization, shaped like GetFoodsInfo_old but without EATTYPE. The
        /// locale test sits in WHERE rather than in the join, so a food with no name row for the
        /// user's locale is dropped from the result instead of returned with an empty name. Combo
        /// rows are fetched by a separate GetFoodCombineInfo query for each food.
        /// </summary>
        public List<object> GetFoodsInfo(Context ctx, long orgId, long foodid, string FilterString)
        {
            var strSql = string.Format(
                @"SELECT a.FOODID,isnull(a.FOODTYPE,3) FOODTYPE,isnull(a.FNUMBER,'') FNUMBER,
                                    FPRICE = case when a.FOODTYPE = 3 then ( select SUM(isnull(pf.AMT,0))+a.FPRICE from POS_FoodCombine pf where pf.FOODID = a.FOODID ) else a.FPRICE end,
                                    isnull(al.FNAME,'') FNAME,isnull(a.KINDNO,0) KINDNO,isnull(a.FUSEORGID,0) FUSEORGID,isnull(a.FFOODGROUP,0) FFOODGROUP, 
                                    isnull(a.FOODCODE,'') FOODCODE,isnull(a.BARDCODE,'') BARDCODE,
                                    (case when (a.FFORBIDSTATUS='A' AND a.FDOCUMENTSTATUS = 'C' AND a.ISREVOKED = '0') THEN 0 ELSE 1 end) ISREVOKED,
                                    isnull(a.ISDISALE,'0') ISDISALE, isnull(a.FUnit,0) FUnit,
                                    ISNULL(FK.FNUMBER,'') KIND_FNUMBER ,isnull(un.FNAME,'') FUNITNAME, A.FMATERIALBARCODE
                                FROM POS_FOODDEF a 
                                LEFT JOIN POS_FOODDEF_l al ON a.FOODID=al.FOODID 
                                LEFT JOIN POS_FOODKIND FK ON a.KINDNO=FK.FID 
                                LEFT JOIN T_BD_UNIT_L un ON a.FUnit=un.FUNITID and un.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + "")
                     + " WHERE al.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + "";
            // An orgId of 0 or less skips the organization filter, so foods of every organization
            // are returned.
            if (orgId > 0)
            {
                strSql = strSql + " and a.FUSEORGID= " + orgId + "";
            }
            if (foodid != 0)
            {
                strSql = strSql + " and a.FOODID= " + foodid + "";
            }
            // Extra conditions are always joined with AND, because the WHERE clause already exists
            // because of the locale test.
            if (FilterString != "")
            {
                strSql = strSql + " and " + CheckFilterString(FilterString) + "";
            }

            var results = new List<object>();
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql);
            // Each row triggers its own GetFoodCombineInfo query, so returning N foods runs N + 1
            // queries.
            foreach (var row in querydo)
            {
                var obj = new
                {
                    FOODID = long.Parse(row["FOODID"].ToString()),
                    FOODTYPE = long.Parse(row["FOODTYPE"] == null ? "1" : row["FOODTYPE"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FPRICE = double.Parse(row["FPRICE"] == null ? "0" : row["FPRICE"].ToString()),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    KINDNO = long.Parse(row["KINDNO"] == null ? "0" : row["KINDNO"].ToString()),
                    FUSEORGID = long.Parse(row["FUSEORGID"] == null ? "0" : row["FUSEORGID"].ToString()),
                    FFOODGROUP = long.Parse(row["FFOODGROUP"] == null ? "0" : row["FFOODGROUP"].ToString()),
                    FOODCODE = row["FOODCODE"] == null ? "" : row["FOODCODE"].ToString(),
                    BARDCODE = row["BARDCODE"] == null ? "" : row["BARDCODE"].ToString(),
                    ISREVOKED = row["ISREVOKED"] == null ? "0" : row["ISREVOKED"].ToString(),
                    ISDISALE = row["ISDISALE"] == null ? "" : row["ISDISALE"].ToString(),
                    FKIND_FNUMBER = row["KIND_FNUMBER"] == null ? "" : row["KIND_FNUMBER"].ToString(),
                    FUnit = long.Parse(row["FUnit"] == null ? "0" : row["FUnit"].ToString()),
                    FUNITNAME = row["FUNITNAME"] == null ? "" : row["FUNITNAME"].ToString(),
                    FCOMBINE = GetFoodCombineInfo(ctx, long.Parse(row["FOODID"].ToString())),
                    FMATERIALBARCODE = row["FMATERIALBARCODE"] == null ? "" : row["FMATERIALBARCODE"].ToString(),
                };
                results.Add(obj); ;
            }
            return results;
        }

        /// <summary>
        /// Runs the same food query as GetFoodsInfo and adds two fields: FTAGCODE, an electronic
        /// price-tag code built from the barcode and price, and FTAGURL, the configured
        /// mini-program URL with that code appended.
        /// </summary>
        public List<object> GetFoodsTagInfo(Context ctx, long orgId, long foodid, string FilterString)
        {
            var strSql = string.Format(
                @"SELECT a.FOODID,isnull(a.FOODTYPE,3) FOODTYPE,isnull(a.FNUMBER,'') FNUMBER,
                                    FPRICE = case when a.FOODTYPE = 3 then ( select SUM(isnull(pf.AMT,0))+a.FPRICE from POS_FoodCombine pf where pf.FOODID = a.FOODID ) else a.FPRICE end,
                                    isnull(al.FNAME,'') FNAME,isnull(a.KINDNO,0) KINDNO,isnull(a.FUSEORGID,0) FUSEORGID,isnull(a.FFOODGROUP,0) FFOODGROUP, 
                                    isnull(a.FOODCODE,'') FOODCODE,isnull(a.BARDCODE,'') BARDCODE,
                                    (case when (a.FFORBIDSTATUS='A' AND a.FDOCUMENTSTATUS = 'C' AND a.ISREVOKED = '0') THEN 0 ELSE 1 end) ISREVOKED,
                                    isnull(a.ISDISALE,'0') ISDISALE, isnull(a.FUnit,0) FUnit,
                                    ISNULL(FK.FNUMBER,'') KIND_FNUMBER ,isnull(un.FNAME,'') FUNITNAME, A.FMATERIALBARCODE
                                FROM POS_FOODDEF a 
                                LEFT JOIN POS_FOODDEF_l al ON a.FOODID=al.FOODID 
                                LEFT JOIN POS_FOODKIND FK ON a.KINDNO=FK.FID 
                                LEFT JOIN T_BD_UNIT_L un ON a.FUnit=un.FUNITID and un.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + "")
                     + " WHERE al.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + "";
            if (orgId > 0)
            {
                strSql = strSql + " and a.FUSEORGID= " + orgId + "";
            }
            if (foodid != 0)
            {
                strSql = strSql + " and a.FOODID= " + foodid + "";
            }
            if (FilterString != "")
            {
                strSql = strSql + " and " + CheckFilterString(FilterString) + "";
            }

            var results = new List<object>();

            // Reads FMiniProgramUrl from the development parameter set before any food query runs.
            var miniProgramurl = Kingdee.BOS.ServiceHelper.SystemParameterServiceHelper.GetParamter(
                ctx,
                0,
                0,
                "JALMEREN_DevelopParameters",
                "FMiniProgramUrl"
            );
            // A missing URL aborts the call before the database is queried, so no partial list is
            // returned.
            if (miniProgramurl == null)
            {
                throw new Exception(string.Format("未配置电子价签地址！"));
            }
            


            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql);
            foreach (var row in querydo)
            {
                var bardcode = row["BARDCODE"] == null ? "" : row["BARDCODE"].ToString();

                // The price is scaled to cents and rounded with .NET's default to-even rule, so
                // 12.5 becomes "01250" while 0.125 becomes 12.5 and then 12, giving "00012".
                // PadLeft only pads and never truncates, so a price of 1000.00 or more yields six
                // or more digits. With barcode 6901234 and price 12.5, the code is
                // "0690123400010012500".
                var fpricex = double.Parse(row["FPRICE"] == null ? "0" : row["FPRICE"].ToString());
                // 价格乘以100，转为整数字符串，左侧补 0 补齐到5位
                var strx = Math.Round(fpricex*100, 0).ToString().PadLeft(5, '0');

                // 组合电子价签码，格式：0[条码]00010[价格]0
                var tagCode = string.Format("0{0}00010{1}0", bardcode, strx);

                // FTAGURL is the configured URL with the tag code appended directly, with no
                // separator added between them.
                var obj = new
                {
                    FOODID = long.Parse(row["FOODID"].ToString()),
                    FOODTYPE = long.Parse(row["FOODTYPE"] == null ? "1" : row["FOODTYPE"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FPRICE = double.Parse(row["FPRICE"] == null ? "0" : row["FPRICE"].ToString()),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    KINDNO = long.Parse(row["KINDNO"] == null ? "0" : row["KINDNO"].ToString()),
                    FUSEORGID = long.Parse(row["FUSEORGID"] == null ? "0" : row["FUSEORGID"].ToString()),
                    FFOODGROUP = long.Parse(row["FFOODGROUP"] == null ? "0" : row["FFOODGROUP"].ToString()),
                    FOODCODE = row["FOODCODE"] == null ? "" : row["FOODCODE"].ToString(),
                    BARDCODE = row["BARDCODE"] == null ? "" : row["BARDCODE"].ToString(),
                    FTAGCODE = tagCode,
                    ISREVOKED = row["ISREVOKED"] == null ? "0" : row["ISREVOKED"].ToString(),
                    ISDISALE = row["ISDISALE"] == null ? "" : row["ISDISALE"].ToString(),
                    FKIND_FNUMBER = row["KIND_FNUMBER"] == null ? "" : row["KIND_FNUMBER"].ToString(),
                    FUnit = long.Parse(row["FUnit"] == null ? "0" : row["FUnit"].ToString()),
                    FUNITNAME = row["FUNITNAME"] == null ? "" : row["FUNITNAME"].ToString(),
                    FCOMBINE = GetFoodCombineInfo(ctx, long.Parse(row["FOODID"].ToString())),
                    FMATERIALBARCODE = row["FMATERIALBARCODE"] == null ? "" : row["FMATERIALBARCODE"].ToString(),
                    FTAGURL = miniProgramurl.ToString() + tagCode,
                };
                results.Add(obj); ;
            }
            return results;
        }

        /// <summary>
        /// Returns every organization, each with its name and description in the user's locale.
        /// FFORBIDSTATUS defaults to 'A' in the SQL, and FDOCUMENTSTATUS has no SQL default.
        /// </summary>
        public List<object> GetOrgInfo(Context ctx)
        {
            string strSql = @"select a.FORGID,ISNULL(a.FNUMBER,'') FNUMBER,ISNULL(a.FCONTACT,'') FCONTACT,ISNULL(a.FTEL,'') FTEL,ISNULL(a.FADDRESS,'') FADDRESS,
                                    ISNULL(a.FFORBIDSTATUS,'A') FFORBIDSTATUS,a.FDOCUMENTSTATUS,ISNULL(al.FNAME,'') FNAME,ISNULL(al.FDESCRIPTION,'') FDESCRIPTION
                            from T_ORG_ORGANIZATIONS a
                            LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID and al.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + "";
            var results = new List<object>();
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql);
            foreach (var row in querydo)
            {

                var obj = new
                {
                    FORGID = long.Parse(row["FORGID"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    FCONTACT = row["FCONTACT"] == null ? "" : row["FCONTACT"].ToString(),
                    FTEL = row["FTEL"] == null ? "" : row["FTEL"].ToString(),
                    FADDRESS = row["FADDRESS"] == null ? "" : row["FADDRESS"].ToString(),
                    FFORBIDSTATUS = row["FFORBIDSTATUS"] == null ? "" : row["FFORBIDSTATUS"].ToString(),
                    FDOCUMENTSTATUS = row["FDOCUMENTSTATUS"] == null ? "" : row["FDOCUMENTSTATUS"].ToString(),
                    FDESCRIPTION = row["FDESCRIPTION"] == null ? "" : row["FDESCRIPTION"].ToString(),
                };
                results.Add(obj); ;
            }
            return results;
        }

        /// <summary>
        /// Returns every department, with no organization filter. The department's FUSEORGID is
        /// exposed under the key FORGID.
        /// </summary>
        public List<object> GetDeptIdInfo(Context ctx)
        {
            string strSql = @"SELECT  a.FUSEORGID ,a.FDEPTID,
        ISNULL(a.FNUMBER, '') FNUMBER ,
        ISNULL(a.FFORBIDSTATUS, 'A') FFORBIDSTATUS ,
        ISNULL(al.FNAME, '') FNAME ,
        ISNULL(al.FDESCRIPTION, '') FDESCRIPTION
        FROM    T_BD_DEPARTMENT a
        LEFT JOIN T_BD_DEPARTMENT_L al ON a.FDEPTID = al.FDEPTID  and al.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + "";
            var results = new List<object>();
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql);
            foreach (var row in querydo)
            {

                var obj = new
                {
                    FORGID = long.Parse(row["FUSEORGID"].ToString()),
                    FDEPTID = long.Parse(row["FDEPTID"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    FFORBIDSTATUS = row["FFORBIDSTATUS"] == null ? "" : row["FFORBIDSTATUS"].ToString(),
                    FDESCRIPTION = row["FDESCRIPTION"] == null ? "" : row["FDESCRIPTION"].ToString(),
                };
                results.Add(obj); ;
            }
            return results;
        }
        /// <summary>
        /// Returns the food kinds of one organization. Here the org id is passed as a SqlParam
        /// rather than concatenated into the SQL. MAXDISCPERCENT is converted with long.Parse, so
        /// its stored text form must be a whole number.
        /// </summary>
        public List<object> GetFoodKind(Context ctx, long orgId)
        {
            var strSql = @" select fk.FID, isnull(fk.FNUMBER,'') FNUMBER, isnull(fk.FFORBIDSTATUS,'A') FFORBIDSTATUS, isnull(fkl.FNAME,'') FNAME,isnull(MAXDISCPERCENT,0) MAXDISCPERCENT
                            from POS_FoodKind fk
                            LEFT JOIN POS_FoodKind_L fkl ON fkl.FID = fk.FID and  fkl.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @" where fk.FUSEORGID = @FOrgID ";
            var results = new List<object>();
            List<SqlParam> ps = new List<SqlParam>() { new SqlParam("@FOrgId", DbType.Int64, orgId) };
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, ps.ToArray<SqlParam>());
            foreach (var row in querydo)
            {

                var obj = new
                {
                    FID = long.Parse(row["FID"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    FFORBIDSTATUS = row["FFORBIDSTATUS"] == null ? "" : row["FFORBIDSTATUS"].ToString(),
                    MAXDISCPERCENT = long.Parse(row["MAXDISCPERCENT"] == null ? "0" : row["MAXDISCPERCENT"].ToString()),
                };
                results.Add(obj); ;
            }
            return results;
        }

        /// <summary>
        /// Returns the food groups of one organization, with the same shape and parameter handling
        /// as GetFoodKind minus the discount field.
        /// </summary>
        public List<object> GetFoodGroup(Context ctx, long orgId)
        {
            var strSql = @" select fl.FID, isnull(fl.FNUMBER,'') FNUMBER, isnull(fl.FFORBIDSTATUS,'A') FFORBIDSTATUS, isnull(fll.FNAME,'') FNAME
                            from POS_FOODGROUP fl
                            LEFT JOIN POS_FOODGROUP_L fll ON fll.FID = fl.FID and  fll.FLOCALEID = "+ctx.UserLocale.LCID.ToString()+@" where fl.FUSEORGID = @FOrgID ";
            var results = new List<object>();
            List<SqlParam> ps = new List<SqlParam>() { new SqlParam("@FOrgId", DbType.Int64, orgId) };
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, ps.ToArray<SqlParam>());
            foreach (var row in querydo)
            {

                var obj = new
                {
                    FID = long.Parse(row["FID"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    FFORBIDSTATUS = row["FFORBIDSTATUS"] == null ? "" : row["FFORBIDSTATUS"].ToString(),
                };
                results.Add(obj); ;
            }
            return results;
        }

        /// <summary>
        /// Returns the feels of one organization. The feel kind is matched by FNUMBER, not by id,
        /// and its locale name is returned as FEELKINDFNAME; a feel whose kind number has no match
        /// gets an empty kind name.
        /// </summary>
        public List<object> GetFoodFeels(Context ctx, long orgId)
        {
            var strSql = @" select fk.FID, isnull(fk.FNUMBER,'') FNUMBER, isnull(fk.FFORBIDSTATUS,'A') FFORBIDSTATUS, isnull(fkl.FNAME,'') FNAME,
		                            isnull(fk.FEELCODE,'') FEELCODE,isnull(fk.FEELKIND,'') FEELKIND,isnull(fel.FNAME,'') FEELKINDFNAME
                            from POS_FEELS fk
                            LEFT JOIN POS_FEELS_L fkl ON fkl.FID = fk.FID and  fkl.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @"
                            LEFT JOIN POS_FEELKIND fe ON fk.FEELKIND = fe.FNUMBER
                            LEFT JOIN POS_FEELKIND_L fel ON fe.FID = fel.FID and  fel.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @"
                            where fk.FUSEORGID =  @FOrgID ";
            var results = new List<object>();
            List<SqlParam> ps = new List<SqlParam>() { new SqlParam("@FOrgId", DbType.Int64, orgId) };
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, ps.ToArray<SqlParam>());
            foreach (var row in querydo)
            {

                var obj = new
                {
                    FID = long.Parse(row["FID"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    FFORBIDSTATUS = row["FFORBIDSTATUS"] == null ? "" : row["FFORBIDSTATUS"].ToString(),
                    FEELCODE = row["FEELCODE"] == null ? "" : row["FEELCODE"].ToString(),
                    FEELKIND = row["FEELKIND"] == null ? "" : row["FEELKIND"].ToString(),
                    FEELKINDFNAME = row["FEELKINDFNAME"] == null ? "" : row["FEELKINDFNAME"].ToString(),
                };
                results.Add(obj); ;
            }
            return results;
        }

        /// <summary>
        /// Returns the room types of one organization. ESTTIME, ROOMSIZE and SERVICE are parsed as
        /// whole numbers, and TEAPRICE as a double.
        /// </summary>
        public List<object> GetRoomType(Context ctx, long orgId)
        {
            var strSql = @" select fk.FID, isnull(fk.FNUMBER,'') FNUMBER, isnull(fk.FFORBIDSTATUS,'A') FFORBIDSTATUS, isnull(fkl.FNAME,'') FNAME,
		                            isnull(fk.ESTTIME,0) ESTTIME,isnull(fk.ROOMSIZE,0) ROOMSIZE,isnull(fk.SERVICE,0) SERVICE,isnull(fk.TEAPRICE,0) TEAPRICE
                            from POS_ROOMTYPE fk
                            LEFT JOIN POS_ROOMTYPE_L fkl ON fkl.FID = fk.FID and  fkl.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @"
                            where fk.FUSEORGID =  @FOrgID ";
            var results = new List<object>();
            List<SqlParam> ps = new List<SqlParam>() { new SqlParam("@FOrgId", DbType.Int64, orgId) };
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, ps.ToArray<SqlParam>());
            foreach (var row in querydo)
            {

                var obj = new
                {
                    FID = long.Parse(row["FID"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    FFORBIDSTATUS = row["FFORBIDSTATUS"] == null ? "" : row["FFORBIDSTATUS"].ToString(),
                    ESTTIME = long.Parse(row["ESTTIME"] == null ? "0" : row["ESTTIME"].ToString()),
                    ROOMSIZE = long.Parse(row["ROOMSIZE"] == null ? "0" : row["ROOMSIZE"].ToString()),
                    SERVICE = long.Parse(row["SERVICE"] == null ? "0" : row["SERVICE"].ToString()),
                    TEAPRICE = double.Parse(row["TEAPRICE"] == null ? "0" : row["TEAPRICE"].ToString()),
                };
                results.Add(obj); ;
            }
            return results;
        }

        /// <summary>
        /// Returns all room states with no organization filter. A null forbid status falls back to
        /// "A" here, matching the SQL default; the other lookups fall back to an empty string.
        /// </summary>
        public List<object> GetRoomState(Context ctx)
        {
            var strSql = @" select fk.FID, isnull(fk.FNUMBER,'') FNUMBER, isnull(fk.FFORBIDSTATUS,'A') FFORBIDSTATUS, isnull(fkl.FNAME,'') FNAME
                                from POS_ROOMSTATE fk
                                LEFT JOIN POS_ROOMSTATE_L fkl ON fkl.FID = fk.FID and  fkl.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + "";
            var results = new List<object>();
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql);
            foreach (var row in querydo)
            {

                var obj = new
                {
                    FID = long.Parse(row["FID"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    FFORBIDSTATUS = row["FFORBIDSTATUS"] == null ? "A" : row["FFORBIDSTATUS"].ToString(),
                };
                results.Add(obj); ;
            }
            return results;
        }

        /// <summary>
        /// Returns the rooms of one organization along with their floor, state and type names. The
        /// type and floor joins also require the same FUSEORGID as the room, so a type or floor
        /// from another organization leaves its name empty. The state name is joined straight from
        /// the locale table by id.
        /// </summary>
        public List<object> GetRooms(Context ctx, long orgId)
        {
            var strSql = @" select fk.FID, isnull(fk.FNUMBER,'') FNUMBER, isnull(fk.FFORBIDSTATUS,'A') FFORBIDSTATUS, isnull(fkl.FNAME,'') FNAME,
		                            isnull(fk.FFLOORINFO,0) FFLOORINFO,isnull(fll.FNAME,'') FFLOORNAME,
		                            isnull(fk.FROOMSTATEINFO,0) FROOMSTATEINFO,isnull(rsl.FNAME,'') FROOMSTATENAME,
		                            isnull(fk.FROOMTYPEINFO,0) FROOMTYPEINFO,isnull(rtl.FNAME,'') FROOMTYPENAME,
		                            isnull(fk.PERSONNUM,0) PERSONNUM,ISNULL(fk.BOOKNO,'') BOOKNO,ISNULL(fk.PRICE1,0) PRICE1,
		                            ISNULL(fk.CANBOOK,'0') CANBOOK , ISNULL(fk.ISSERVICE,'0') ISSERVICE,
		                            ISNULL(fk.FLOORNO,'') FLOORNO,ISNULL(ROOMTYPE,'0') ROOMTYPE,ISNULL(fk.ROOMSTATE,'0') ROOMSTATE,ISNULL(fk.ISNOTOPEN,'0') ISNOTOPEN,
		                            ISNULL(fk.ISVISIBLE,'0') ISVISIBLE
                                from POS_ROOMS fk
                                LEFT JOIN POS_ROOMS_L fkl ON fkl.FID = fk.FID and  fkl.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @"
                                LEFT JOIN POS_ROOMTYPE rt ON rt.FID = fk.FROOMTYPEINFO and  rt.FUSEORGID = fk.FUSEORGID
                                LEFT JOIN POS_ROOMTYPE_L rtl ON rtl.FID = rt.FID and  rtl.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @"
                                LEFT JOIN POS_ROOMSTATE_L rsl ON rsl.FID = fk.FROOMSTATEINFO and  rsl.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @"
                                LEFT JOIN POS_FLOOR fl ON fl.FID = fk.FFLOORINFO and  fl.FUSEORGID = fk.FUSEORGID
                                LEFT JOIN POS_FLOOR_L fll ON fll.FID = fl.FID and  fll.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @"
                                where fk.FUSEORGID =  @FOrgID ";
            var results = new List<object>();
            List<SqlParam> ps = new List<SqlParam>() { new SqlParam("@FOrgId", DbType.Int64, orgId) };
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, ps.ToArray<SqlParam>());
            foreach (var row in querydo)
            {

                var obj = new
                {
                    FID = long.Parse(row["FID"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    FFORBIDSTATUS = row["FFORBIDSTATUS"] == null ? "" : row["FFORBIDSTATUS"].ToString(),
                    FFLOORINFO = long.Parse(row["FFLOORINFO"] == null ? "0" : row["FFLOORINFO"].ToString()),
                    FFLOORNAME = row["FFLOORNAME"] == null ? "" : row["FFLOORNAME"].ToString(),
                    FROOMSTATEINFO = long.Parse(row["FROOMSTATEINFO"] == null ? "0" : row["FROOMSTATEINFO"].ToString()),
                    FROOMSTATENAME = row["FROOMSTATENAME"] == null ? "" : row["FROOMSTATENAME"].ToString(),
                    FROOMTYPEINFO = long.Parse(row["FROOMTYPEINFO"] == null ? "0" : row["FROOMTYPEINFO"].ToString()),
                    FROOMTYPENAME = row["FROOMTYPENAME"] == null ? "" : row["FROOMTYPENAME"].ToString(),
                    PERSONNUM = long.Parse(row["PERSONNUM"] == null ? "0" : row["PERSONNUM"].ToString()),
                    BOOKNO = row["BOOKNO"] == null ? "" : row["BOOKNO"].ToString(),
                    PRICE1 = double.Parse(row["PRICE1"] == null ? "0" : row["PRICE1"].ToString()),
                    CANBOOK = row["CANBOOK"] == null ? "" : row["CANBOOK"].ToString(),
                    ISSERVICE = row["ISSERVICE"] == null ? "" : row["ISSERVICE"].ToString(),
                    ISNOTOPEN = row["ISNOTOPEN"] == null ? "" : row["ISNOTOPEN"].ToString(),
                    ISVISIBLE = row["ISVISIBLE"] == null ? "" : row["ISVISIBLE"].ToString(),
                };
                results.Add(obj); ;
            }
            return results;
        }

        /// <summary>
        /// Returns the floors of one organization in the same shape as the room state list.
        /// </summary>
        public List<object> GetFloor(Context ctx, long orgId)
        {
            var strSql = @" select fl.FID, isnull(fl.FNUMBER,'') FNUMBER, isnull(fl.FFORBIDSTATUS,'A') FFORBIDSTATUS, isnull(fll.FNAME,'') FNAME
                                from POS_FLOOR fl
                                LEFT JOIN POS_FLOOR_L fll ON fll.FID = fl.FID and  fll.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @"
                                where fl.FUSEORGID =  @FOrgID ";
            var results = new List<object>();
            List<SqlParam> ps = new List<SqlParam>() { new SqlParam("@FOrgId", DbType.Int64, orgId) };
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, ps.ToArray<SqlParam>());
            foreach (var row in querydo)
            {

                var obj = new
                {
                    FID = long.Parse(row["FID"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    FFORBIDSTATUS = row["FFORBIDSTATUS"] == null ? "" : row["FFORBIDSTATUS"].ToString(),
                };
                results.Add(obj); ;
            }
            return results;
        }

        /// <summary>
        /// Returns settlement types, filtered by FSHOPID instead of FUSEORGID. PAYTYPE has no null
        /// fallback on the C# side but is already coalesced to 0 in the SQL.
        /// </summary>
        public List<object> GetBlncType(Context ctx, long orgId)
        {
            var strSql = @" select isnull(BLNCTYPE,'') BLNCTYPE , isnull(BLNCTYPENAME,'') BLNCTYPENAME, isnull(PAYTYPE,0) PAYTYPE, isnull(CANSCORE,'') CANSCORE from POS_BlncType where FSHOPID =  @FOrgID ";
            var results = new List<object>();
            List<SqlParam> ps = new List<SqlParam>() { new SqlParam("@FOrgId", DbType.Int64, orgId) };
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, ps.ToArray<SqlParam>());
            foreach (var row in querydo)
            {

                var obj = new
                {
                    BLNCTYPE = row["BLNCTYPE"] == null ? "0" : row["BLNCTYPE"].ToString(),
                    BLNCTYPENAME = row["BLNCTYPENAME"] == null ? "" : row["BLNCTYPENAME"].ToString(),
                    PAYTYPE = long.Parse(row["PAYTYPE"].ToString()),
                    CANSCORE = row["CANSCORE"] == null ? "" : row["CANSCORE"].ToString(),
                };
                results.Add(obj); ;
            }
            return results;
        }
        /// <summary>
        /// Writes one POS_TrunEndTableCount row from the request fields, passing every value as a
        /// SqlParam. Null strings are stored as empty strings. The method returns true when the
        /// insert reports at least one affected row; any database error, such as a duplicate key,
        /// is logged at debug level and turned into false.
        /// </summary>
        public static bool InsertPOSTrunEndTableCount(Context ctx, JToken filter)
        {
            // Holds the failure text built in the catch, and is used only for the log entry.
            var strError = "";
            bool inserted = true;
            var FShopID = filter.GetValue<string>("FShopID");
            var FShopDay = filter.GetValue<string>("FShopDay");
            var FTableName = filter.GetValue<string>("FTableName");
            var FMorecont = filter.GetValue<long>("FMorecont");
            var FStationNo = filter.GetValue<string>("FStationNo");
            var FIsEndDay = filter.GetValue<string>("FIsEndDay");
            var FRecordCount = filter.GetValue<long>("FRecordCount");
            var FOperateDate = filter.GetValue<string>("FOperateDate");
            StringBuilder sb = new System.Text.StringBuilder();
            // AppendLine matters here: every column line ends in a "--" SQL comment, and the
            // newline it adds is what stops that comment from swallowing the next column name.
            sb.AppendLine("INSERT INTO POS_TrunEndTableCount");
            sb.AppendLine("  (FShopID        --门店ID");
            sb.AppendLine("  , FShopDay      --营业日期");
            sb.AppendLine("  , FTableName    --表名称");
            sb.AppendLine("  , FMorecont     --更次");
            sb.AppendLine("  , FStationNo    --工作站编号");
            sb.AppendLine("  , FIsEndDay     --是否清机统计");
            sb.AppendLine("  , FRecordCount  --记录条数");
            sb.AppendLine("  , FOperateDate) --操作日期");
            // INSERT ... SELECT with no FROM clause inserts exactly one row built from the
            // parameters.
            sb.AppendLine(" SELECT @FShopID, @FShopDay, @FTableName, @FMorecont, @FStationNo, @FIsEndDay, @FRecordCount, @FOperateDate ");
            var paramList = new List<SqlParam>
            {
                new SqlParam("@FShopID", DbType.String, FShopID ?? string.Empty),
                new SqlParam("@FShopDay", DbType.String, FShopDay ?? string.Empty),
                new SqlParam("@FTableName", DbType.String, FTableName ?? string.Empty),
                new SqlParam("@FMorecont", DbType.Int64, FMorecont),
                new SqlParam("@FStationNo", DbType.String, FStationNo ?? string.Empty),
                new SqlParam("@FIsEndDay", DbType.String, FIsEndDay ?? string.Empty),
                new SqlParam("@FRecordCount", DbType.Int64, FRecordCount),
                new SqlParam("@FOperateDate", DbType.String, FOperateDate ?? string.Empty)
            };
            try {
                // A row count of zero also returns false, so the caller shows the same failure
                // message as for an exception.
                return DBUtils.Execute(ctx, sb.ToString(), paramList) > 0;
            }
            catch (Exception e) {
                strError = "插入失败（POS_TrunEndTableCount）！" + e.Message;
                Logger.Debug("InsertPOSTrunEndTableCount", strError);
                inserted = false;
            }
            return inserted;
        }

        /// <summary>
        /// Writes one POS_TrunEndDataCount row with the shift's amount totals. It handles nulls,
        /// results and errors the same way as InsertPOSTrunEndTableCount.
        /// </summary>
        public static bool InsertPOSTrunEndDataCount(Context ctx, JToken filter)
        {
            bool inserted = true;
            var FShopID = filter.GetValue<string>("FShopID");
            var FShopDay = filter.GetValue<string>("FShopDay");
            var FStationNo = filter.GetValue<string>("FStationNo");
            var FMorecont = filter.GetValue<long>("FMorecont");
            var FIsEndDay = filter.GetValue<string>("FIsEndDay");
            // The amounts are read as decimal and bound as DbType.Decimal, so no floating-point
            // rounding is added on the way to the database.
            var FBillAmt = filter.GetValue<decimal>("FBillAmt");
            var FServerAmt = filter.GetValue<decimal>("FServerAmt");
            var FDiscAmt = filter.GetValue<decimal>("FDiscAmt");
            var FKindAmt = filter.GetValue<decimal>("FKindAmt");
            var FPayAmt = filter.GetValue<decimal>("FPayAmt");
            var FOperateDate = filter.GetValue<string>("FOperateDate");

            StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("INSERT INTO POS_TrunEndDataCount");
            sb.AppendLine("  (FShopID,FShopDay,FStationNo,FMorecont,FIsEndDay,FBillAmt,FServerAmt,FDiscAmt,FKindAmt,FPayAmt,FOperateDate) ");
            sb.AppendLine(" SELECT @FShopID, @FShopDay, @FStationNo, @FMorecont, @FIsEndDay, @FBillAmt, @FServerAmt, @FDiscAmt, @FKindAmt, @FPayAmt, @FOperateDate ");
            var paramList = new List<SqlParam>
            {
                new SqlParam("@FShopID", DbType.String, FShopID ?? string.Empty),
                new SqlParam("@FShopDay", DbType.String, FShopDay ?? string.Empty),
                new SqlParam("@FStationNo", DbType.String, FStationNo ?? string.Empty),
                new SqlParam("@FMorecont", DbType.Int64, FMorecont),
                new SqlParam("@FIsEndDay", DbType.String, FIsEndDay ?? string.Empty),
                new SqlParam("@FBillAmt", DbType.Decimal, FBillAmt),
                new SqlParam("@FServerAmt", DbType.Decimal, FServerAmt),
                new SqlParam("@FDiscAmt", DbType.Decimal, FDiscAmt),
                new SqlParam("@FKindAmt", DbType.Decimal, FKindAmt),
                new SqlParam("@FPayAmt", DbType.Decimal, FPayAmt),
                new SqlParam("@FOperateDate", DbType.String, FOperateDate ?? string.Empty)
            };
            try {
                // Returns true only when at least one row was inserted; exceptions fall through to
                // the catch and produce false.
                return DBUtils.Execute(ctx, sb.ToString(), paramList) > 0;
            }
            catch (Exception e) {
                var strError = "插入失败（POS_TrunEndDataCount）！" + e.Message;
                Logger.Debug("POS_TrunEndDataCount", strError);
                inserted = false;
            }
            return inserted;
        }
        /// <summary>
        /// Returns only print servers that are enabled ('A') and audited ('C') for the
        /// organization. The locale join is an INNER JOIN, so a server with no name in the user's
        /// locale is left out.
        /// </summary>
        public List<object> GetPrintInfo(Context ctx, long orgId)
        {
            var strSql = @" select ps.FID, isnull(ps.FNUMBER,'') FNUMBER, isnull(psl.FNAME,'') FNAME
                                from Pos_PServer ps
                                INNER JOIN Pos_PServer_L psl ON psl.FID = ps.FID and psl.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + @"
                                where ps.FFORBIDSTATUS = 'A' AND ps.FDOCUMENTSTATUS = 'C' and ps.FUSEORGID =  @FOrgID ";
            var results = new List<object>();
            List<SqlParam> ps = new List<SqlParam>() { new SqlParam("@FOrgId", DbType.Int64, orgId) };
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, ps.ToArray<SqlParam>());
            foreach (var row in querydo)
            {
                var obj = new
                {
                    FID = long.Parse(row["FID"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                };
                results.Add(obj); ;
            }
            return results;
        }
        /// <summary>
        /// Lists organizations that are not chain stores, have catering type 1, and are audited and
        /// enabled. Because the WHERE clause keeps only FIsChain 0, the ORDER BY effectively sorts
        /// by FNUMBER. FPrintBarCode is always returned as false.
        /// </summary>
        public List<object> GetIsNotChainOrganizationInfo(Context ctx)
        {
            string strSql = @"SELECT ORG.FORGID, ORG.FNUMBER, ORGL.FNAME,  ISNULL(ORG.FIsChain, 0) FIsChain FROM T_ORG_ORGANIZATIONS ORG
INNER JOIN T_ORG_ORGANIZATIONS_l ORGL ON ORG.FORGID = ORGL.FORGID AND ORGL.FLOCALEID = " + ctx.UserLocale.LCID.ToString() + " WHERE ISNULL(ORG.FIsChain, 0) = 0 AND ORG.FCateringOrgType = 1 AND ORG.FDOCUMENTSTATUS = 'C' AND ORG.FFORBIDSTATUS='A' ORDER BY ORG.FIsChain, ORG.FNUMBER";
            var results = new List<object>();
            var querydo = DBUtils.ExecuteDynamicObject(ctx, strSql);
            foreach (var row in querydo)
            {

                var obj = new
                {
                    FORGID = long.Parse(row["FORGID"].ToString()),
                    FNUMBER = row["FNUMBER"] == null ? "0" : row["FNUMBER"].ToString(),
                    FNAME = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    FPrintBarCode = false
                };
                results.Add(obj); ;
            }
            return results;
        }
        /// <summary>
        /// Reads five parameters for online ordering and the cloud app from the development
        /// parameter set, in a fixed order. The first one found missing throws with its own
        /// message, so later parameters are not read.
        /// </summary>
        public ResponseInfo GetOTOConfigInfo(Context ctx)
        {
            // Result starts false and becomes true only once all five values have been read.
            var res = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            // 读取线上点餐URL、点餐ClientID
            try
            {
                var o2OUrl = Kingdee.BOS.ServiceHelper.SystemParameterServiceHelper.GetParamter(
                    ctx,
                    0,
                    0,
                    "JALMEREN_DevelopParameters",
                    "FO2OUrl"
                );
                if (o2OUrl == null)
                {
                    throw new Exception(string.Format("未配置线上点餐地址！"));
                }
                var o2OClientId = Kingdee.BOS.ServiceHelper.SystemParameterServiceHelper.GetParamter(
                    ctx,
                    0,
                    0,
                    "JALMEREN_DevelopParameters",
                    "FO2OClientID"
                );
                if (o2OClientId == null)
                {
                    throw new Exception(string.Format("未配置线上点餐客户端ID！"));
                }
                var o2OToken = Kingdee.BOS.ServiceHelper.SystemParameterServiceHelper.GetParamter(
                    ctx,
                    0,
                    0,
                    "JALMEREN_DevelopParameters",
                    "FO2OToken"
                );
                if (o2OToken == null)
                {
                    throw new Exception(string.Format("未配置线上点餐密钥！"));
                }

                var FCloudAppID = Kingdee.BOS.ServiceHelper.SystemParameterServiceHelper.GetParamter(
                    ctx,
                    0,
                    0,
                    "JALMEREN_DevelopParameters",
                    "FCloudAppID"
                );
                if (FCloudAppID == null)
                {
                    throw new Exception(string.Format("未配置Cloud AppID！"));
                }
                var FCloudToken = Kingdee.BOS.ServiceHelper.SystemParameterServiceHelper.GetParamter(
                    ctx,
                    0,
                    0,
                    "JALMEREN_DevelopParameters",
                    "FCloudToken"
                );
                if (FCloudToken == null)
                {
                    throw new Exception(string.Format("未配置Cloud 密钥！"));
                }                
                // Only reached when all five parameters are non-null, so every ToString below has
                // a value.
                res.Result = true;
                
                // Each parameter is returned as a string under its own key, for the caller to
                // place into its response.
                res.ReturnValue = new
                {
                    FO2OUrl = o2OUrl.ToString(),
                    FO2OClientId = o2OClientId.ToString(),
                    FO2OToken = o2OToken.ToString(),
                    FCloudAppID = FCloudAppID.ToString(),
                    FCloudToken = FCloudToken.ToString(),
                };

                return res;
            }
            catch (Exception ex)
            {
                res.ReturnValue = ex.Message;
                // Rethrowing keeps the original stack trace. The caller receives the exception
                // rather than res, so the ReturnValue set just above does not reach Process.
                throw;
            }
        }



    }
}
