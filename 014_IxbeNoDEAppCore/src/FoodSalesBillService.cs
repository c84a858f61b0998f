/*
 * Builds food sales bills from POS bills, meal plans and takeout orders, and recomputes the
 * material usage of bills from default food BOMs. Each bill has a header per organisation,
 * department and business date, with one entry per food holding its quantity and amount. Every
 * creation path goes through CreateBill, which writes a draft header and its entries with SQL.
 * Link rows or a flag are then recorded so that the same source is not counted twice. POS-based
 * creation and revision are serialised per organisation and day through the static running set,
 * using Enter and Leave. When a key is busy they return false instead of waiting.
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
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 食品销售清单（POS销售单 T_TALNOVEL_POSSalesBill）：由POS账单（来源B）、报餐单（来源E）、外卖订单（来源F）生成，
    /// 每个组织（部门）每个营业日期一张，分录为各食品的数量与金额；手工单保存后按食品用料（默认食品BOM）重算用料。
    /// 同一组织同一营业日期同时只处理一个任务，正在处理时返回 false。
    /// </summary>
    public class FoodSalesBillService : IFoodSalesBillService
    {
        private const string FormId = "DE_POSSalesBill";
        /// <summary>
        /// FDATASOURCE codes written to the header. Revise deletes only bills with code B.
        /// </summary>
        private const string SourcePosBill = "B";
        private const string SourceCateringMeal = "E";
        private const string SourceTakeoutOrder = "F";

        /// <summary>
        /// Keys currently being processed. The set is shared by all instances in the process and
        /// guarded by locking the set itself.
        /// </summary>
        private static readonly HashSet<string> running = new HashSet<string>();

        /// <summary>
        /// 接触点请求：create（FOrgId、FShopDay、FPosBillIds）生成，revise（FOrgId、FShopDay）按整日账单重新生成
        /// </summary>
        public ResponseInfo Process(Context ctx, ContactInfo contact)
        {
            ResponseInfo response = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            try
            {
                // The action is the second '/' segment of ActionName, lower-cased, so a name like
                // x/Create selects create. A name without '/' throws, and the exception is caught
                // below.
                string action = contact.ActionName.Split('/').ElementAt(1).ToLowerInvariant();
                int orgId = 0;
                DateTime shopDay = DateTime.MinValue;
                string posBillIds = string.Empty;
                contact.PostData.HandleToken(filter =>
                {
                    orgId = filter.GetValue<int>("FOrgId");
                    shopDay = filter.GetValue<DateTime>("FShopDay");
                    // FPosBillIds is read as a raw comma-separated string. Revise ignores it.
                    posBillIds = filter.Value<string>("FPosBillIds");
                });
                switch (action)
                {
                    case "create":
                        response.Result = CreateFoodSalesBill(ctx, orgId, shopDay, posBillIds);
                        break;
                    case "revise":
                        response.Result = Revise(ctx, orgId, shopDay);
                        break;
                    default:
                        response.ReturnValue = MessageHelper.BuildMessage(MessageHelper.ERROR_INVALIDMETHOD, "");
                        return response;
                }
                // A false result from either action only means that the org-day key was busy.
                response.ReturnValue = response.Result ? "食品销售清单生成成功！" : "当前有任务正执行，请稍后处理！";
            }
            catch (Exception ex)
            {
                // Any exception, including parameter parsing errors, becomes a failed response
                // carrying the message.
                response.Result = false;
                response.ReturnValue = MessageHelper.BuildExceptionMessage(ex.Message);
            }
            return response;
        }

        /// <summary>
        /// 按营业日期全部POS账单重新生成：删除该日由POS账单生成且未审核的清单及其账单关联，再生成
        /// </summary>
        public bool Revise(Context ctx, int orgId, DateTime shopDay)
        {
            // Uses the same key format as CreateFoodSalesBill, so the two cannot run at the same
            // time for one org and day.
            string key = orgId + "|" + shopDay.Date.ToString("yyyy-MM-dd");
            if (!Enter(key))
            {
                return false;
            }
            try
            {
                List<SqlParam> ps = OrgDayParams(orgId, shopDay);
                // The day's POS bill ids are read before the transaction starts.
                string billIds = string.Join(",", DBUtils.ExecuteDynamicObject(ctx,
                    "SELECT BILLID FROM POS_BILL WHERE FSHOPID = @FORGID AND SHOPDAY = @FDATE", null, null, CommandType.Text, ps.ToArray())
                    .Select(r => Convert.ToString(r["BILLID"])));
                using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    // Only unaudited POS-sourced bills are removed, in this order: links, then
                    // entries, then headers. The first two statements locate rows through this
                    // header query, so they must run before the headers are gone. Audited bills
                    // keep their links, so their POS bills stay excluded when CreateFromPosBills
                    // filters by existing links.
                    const string bills = "SELECT FID FROM T_TALNOVEL_POSSalesBill WHERE FORGID = @FORGID AND FBUSINESSDATE = @FDATE AND FDATASOURCE = 'B' AND FDOCUMENTSTATUS <> 'C'";
                    DBUtils.ExecuteBatch(ctx, new List<SqlObject>
                    {
                        new SqlObject("DELETE FROM T_TALNOVEL_PosToPosSaleBill WHERE POSSALEBILLID IN (SELECT FID FROM (" + bills + ") T)", ps),
                        new SqlObject("DELETE FROM T_TALNOVEL_POSSalesBillEntry WHERE FID IN (SELECT FID FROM (" + bills + ") T)", ps),
                        new SqlObject("DELETE FROM T_TALNOVEL_POSSalesBill WHERE FORGID = @FORGID AND FBUSINESSDATE = @FDATE AND FDATASOURCE = 'B' AND FDOCUMENTSTATUS <> 'C'", ps),
                    });
                    // With no POS bills that day, the deletions still commit and nothing is
                    // rebuilt.
                    if (billIds.Length > 0)
                    {
                        CreateFromPosBills(ctx, orgId, shopDay, billIds);
                    }
                    // Without Complete, the scope rolls back the deletions and the new bills
                    // together.
                    scope.Complete();
                }
                return true;
            }
            finally
            {
                // Leave runs even on exceptions, so a failure does not keep the key busy.
                Leave(key);
            }
        }

        /// <summary>
        /// 由POS账单（账单号以逗号分隔）生成食品销售清单；已生成过清单的账单不再计入
        /// </summary>
        public bool CreateFoodSalesBill(Context ctx, int orgId, DateTime shopDay, string posBillIds)
        {
            string key = orgId + "|" + shopDay.Date.ToString("yyyy-MM-dd");
            if (!Enter(key))
            {
                return false;
            }
            try
            {
                // The new bill and its link rows commit together. An exception disposes the scope
                // without Complete, which rolls everything back.
                using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    CreateFromPosBills(ctx, orgId, shopDay, posBillIds);
                    scope.Complete();
                }
                // True is also returned when no new bills were found and nothing was created.
                return true;
            }
            finally
            {
                Leave(key);
            }
        }

        /// <summary>
        /// 手工食品销售清单保存后：按清单分录的食品与默认食品BOM（POS_FoodMaterialDef、t_TALNOVEL_MaterialList）重算用料
        /// </summary>
        public bool Import(Context ctx, List<int> lstOrg, List<long> lstFid)
        {
            // The lock key depends only on the sorted org list, not on the bill ids, so two
            // imports for the same orgs exclude each other.
            string key = "import|" + string.Join(",", lstOrg.OrderBy(p => p));
            if (!Enter(key))
            {
                return false;
            }
            try
            {
                foreach (long fid in lstFid)
                {
                    var p = new SqlParam("@FID", KDDbType.Int64, fid);
                    // Existing material rows are deleted first, so a rerun replaces them instead
                    // of adding to them. Bills without a matching BOM end up with no material
                    // rows.
                    DBUtils.Execute(ctx, "DELETE FROM T_TALNOVEL_POSSalesBillMaterial WHERE FID = @FID", new List<SqlParam> { p });
                    // Material quantity is the BOM unit quantity times the entry quantity, summed
                    // per material across foods. For example, 3 portions at 0.2 plus 2 portions at
                    // 0.5 of the same material give 1.6. Only each food's default, audited (C) and
                    // non-forbidden (A) BOM counts.
                    DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx,
                        @"SELECT ML.FMATERIALID, SUM(ML.FUNITWOOLQTY * E.FQTY) AS FQTY
                        FROM T_TALNOVEL_POSSalesBillEntry E
                        INNER JOIN POS_FoodMaterialDef M ON M.FFOODID = E.FFOODID AND M.FISDEFAULT = 1 AND M.FDOCUMENTSTATUS = 'C' AND M.FFORBIDSTATUS = 'A'
                        INNER JOIN t_TALNOVEL_MaterialList ML ON ML.FID = M.FID
                        WHERE E.FID = @FID
                        GROUP BY ML.FMATERIALID", null, null, CommandType.Text, p);
                    if (rows.Count == 0)
                    {
                        continue;
                    }
                    // Entry ids come from one sequence request per bill, and FSEQ follows row
                    // order starting at 1.
                    List<long> ids = NewIds(ctx, "T_TALNOVEL_POSSalesBillMaterial", rows.Count);
                    DBUtils.ExecuteBatch(ctx, rows.Select((r, i) => new SqlObject(
                        "INSERT INTO T_TALNOVEL_POSSalesBillMaterial (FENTRYID, FID, FSEQ, FMATERIALID, FQTY) VALUES (@FENTRYID, @FID, @FSEQ, @FMATERIALID, @FQTY)",
                        new List<SqlParam>
                        {
                            new SqlParam("@FENTRYID", KDDbType.Int64, ids[i]),
                            p,
                            new SqlParam("@FSEQ", KDDbType.Int32, i + 1),
                            new SqlParam("@FMATERIALID", KDDbType.Int64, r["FMATERIALID"]),
                            new SqlParam("@FQTY", KDDbType.Decimal, r["FQTY"]),
                        })).ToList());
                }
                return true;
            }
            finally
            {
                Leave(key);
            }
        }

        /// <summary>
        /// 由已审核、未作废、未生成过的报餐单生成：每个组织、部门一张，食品数量为各餐次报餐数之和，金额按售价；返回生成的单据编号
        /// </summary>
        public List<string> CreateFoodSalesBillFromGM(Context ctx, List<int> fidList)
        {
            List<string> billNos = new List<string>();
            foreach (int fid in fidList)
            {
                var p = new SqlParam("@FID", KDDbType.Int32, fid);
                // The five meal entry tables are unioned. Quantity and amount are then summed per
                // department and food, with each row's amount being the meal count times the sale
                // price. Plans that are not audited, are cancelled or are already flagged return
                // no rows and are skipped.
                DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx,
                    @"SELECT A.FORGID, A.FDATE, B.FDEPTID, B.FFOODID, SUM(B.FMEALNUMBER) AS FQTY, SUM(B.FMEALNUMBER * B.FSALEPRICE) AS FAMOUNT
                    FROM T_GM_CateringMealPlan A
                    INNER JOIN (SELECT FID, FDEPTID, FFOODID, FMEALNUMBER, FSALEPRICE FROM T_GM_BreakFastMealEntry
                        UNION ALL SELECT FID, FDEPTID, FFOODID, FMEALNUMBER, FSALEPRICE FROM T_GM_LunchMealEntry
                        UNION ALL SELECT FID, FDEPTID, FFOODID, FMEALNUMBER, FSALEPRICE FROM T_GM_DinnerMealEntry
                        UNION ALL SELECT FID, FDEPTID, FFOODID, FMEALNUMBER, FSALEPRICE FROM T_GM_MidnightOneMealEntry
                        UNION ALL SELECT FID, FDEPTID, FFOODID, FMEALNUMBER, FSALEPRICE FROM T_GM_MidnightTwoMealEntry) B ON B.FID = A.FID
                    WHERE A.FID = @FID AND A.FDOCUMENTSTATUS = 'C' AND A.FCANCELSTATUS = 'A' AND A.FISCREATEFOODSALESBILL <> '1'
                    GROUP BY A.FORGID, A.FDATE, B.FDEPTID, B.FFOODID", null, null, CommandType.Text, p);
                if (rows.Count == 0)
                {
                    continue;
                }
                using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    // One bill is created per department. Org and date come from the first row,
                    // since every row belongs to the same plan.
                    foreach (var dept in rows.GroupBy(r => Convert.ToInt64(r["FDEPTID"])))
                    {
                        DynamicObject first = dept.First();
                        billNos.Add(CreateBill(ctx, Convert.ToInt64(first["FORGID"]), dept.Key, Convert.ToDateTime(first["FDATE"]), SourceCateringMeal, dept.ToList()).Value);
                    }
                    // The flag is set inside the same transaction, so a plan is marked only when
                    // all its bills were written. The flag then makes a rerun skip the plan.
                    DBUtils.Execute(ctx, "UPDATE T_GM_CateringMealPlan SET FISCREATEFOODSALESBILL = '1' WHERE FID = @FID", new List<SqlParam> { p });
                    scope.Complete();
                }
            }
            return billNos;
        }

        /// <summary>
        /// 由营业日期的美团、饿了么外卖订单（未生成过的）生成：每个组织一张，记下订单与清单的关联
        /// </summary>
        public ResponseInfo CreateFoodSalesBillFromTakeoutOrder(Context ctx, DateTime date)
        {
            ResponseInfo response = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            // The day is the range [date, date+1), so an order at any time on that date counts.
            var ps = new List<SqlParam>
            {
                new SqlParam("@FBEGIN", KDDbType.DateTime, date.Date),
                new SqlParam("@FEND", KDDbType.DateTime, date.Date.AddDays(1)),
            };
            // {0} takes each order table name, and its entry table is that name with Entry
            // appended. Orders already linked in T_TALNOVEL_WMOrderToSaleBill are left out.
            string orders = @"SELECT A.FID, A.FORGID, E.FFOODID, E.FQTY, E.FAMOUNT FROM {0} A INNER JOIN {0}Entry E ON E.FID = A.FID
                WHERE A.FORDERTIME >= @FBEGIN AND A.FORDERTIME < @FEND AND NOT EXISTS (SELECT 1 FROM T_TALNOVEL_WMOrderToSaleBill L WHERE L.FORDERID = A.FID)";
            DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx,
                string.Format(orders, "T_TALNOVEL_MTTakeAwayOrder") + " UNION ALL " + string.Format(orders, "T_TALNOVEL_ELMTakeAwayOrder"),
                null, null, CommandType.Text, ps.ToArray());
            if (rows.Count == 0)
            {
                response.ReturnValue = string.Format("营业日期【{0:yyyy-MM-dd}】没有未生成食品销售清单的外卖订单！", date);
                return response;
            }
            List<string> billNos = new List<string>();
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                // Grouping by org and then by food merges the lines of all orders. Two orders with
                // 2 and 3 of one food give one entry with 5 and the summed amount.
                foreach (var org in rows.GroupBy(r => Convert.ToInt64(r["FORGID"])))
                {
                    var foods = org.GroupBy(r => r["FFOODID"]).Select(g =>
                    {
                        DynamicObject food = new DynamicObject();
                        food["FFOODID"] = g.Key;
                        food["FQTY"] = g.Sum(r => Convert.ToDecimal(r["FQTY"]));
                        food["FAMOUNT"] = g.Sum(r => Convert.ToDecimal(r["FAMOUNT"]));
                        return food;
                    }).ToList();
                    // Takeout bills carry department 0 and the date part of the requested day.
                    KeyValuePair<long, string> bill = CreateBill(ctx, org.Key, 0, date.Date, SourceTakeoutOrder, foods);
                    billNos.Add(bill.Value);
                    // Each order is linked once even when it has several lines, and that link
                    // excludes it from the next run.
                    DBUtils.ExecuteBatch(ctx, org.Select(r => r["FID"]).Distinct().Select(orderId => new SqlObject(
                        "INSERT INTO T_TALNOVEL_WMOrderToSaleBill (FORDERID, FSALEBILLID) VALUES (@FORDERID, @FSALEBILLID)",
                        new List<SqlParam> { new SqlParam("@FORDERID", KDDbType.Int64, orderId), new SqlParam("@FSALEBILLID", KDDbType.Int64, bill.Key) })).ToList());
                }
                scope.Complete();
            }
            response.Result = true;
            response.ReturnValue = string.Join(",", billNos);
            return response;
        }

        private static void CreateFromPosBills(Context ctx, int orgId, DateTime shopDay, string posBillIds)
        {
            List<SqlParam> ps = OrgDayParams(orgId, shopDay);
            List<string> names = new List<string>();
            // Each id gets its own parameter, so "101, 102" binds @B0=101 and @B1=102. Empty
            // pieces are dropped, and a non-numeric id throws FormatException.
            foreach (string id in (posBillIds ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                names.Add("@B" + names.Count);
                ps.Add(new SqlParam(names.Last(), KDDbType.Int64, Convert.ToInt64(id.Trim())));
            }
            if (names.Count == 0)
            {
                return;
            }
            // This shared FROM/WHERE clause keeps only the org's listed bills that have no link
            // row yet. Both queries below reuse it with the same parameters.
            string newBills = string.Format(@"FROM POS_BILL B WHERE B.FSHOPID = @FORGID AND B.BILLID IN ({0})
                AND NOT EXISTS (SELECT 1 FROM T_TALNOVEL_PosToPosSaleBill L WHERE L.POSBILLID = B.BILLID AND L.SHOPID = B.FSHOPID)", string.Join(",", names));
            List<DynamicObject> bills = DBUtils.ExecuteDynamicObject(ctx, "SELECT B.BILLID " + newBills, null, null, CommandType.Text, ps.ToArray()).ToList();
            if (bills.Count == 0)
            {
                return;
            }
            // Quantity per food is the ordered quantity minus the cancelled quantity, with a null
            // cancelled quantity counted as 0. Lines flagged as cancelled are left out. Foods from
            // all the new bills go into a single bill.
            List<DynamicObject> foods = DBUtils.ExecuteDynamicObject(ctx,
                @"SELECT F.FOODID AS FFOODID, SUM(F.QTY - COALESCE(F.CANCELQTY, 0)) AS FQTY, SUM(F.TOTALAMT) AS FAMOUNT
                FROM POS_BILLFOOD F WHERE F.FSHOPID = @FORGID AND COALESCE(F.ISCANCELED, 0) = 0 AND F.BILLID IN (SELECT B.BILLID " + newBills + @")
                GROUP BY F.FOODID", null, null, CommandType.Text, ps.ToArray()).ToList();
            // The bill gets department 0 and the date part of shopDay. The returned id is used in
            // each link row.
            KeyValuePair<long, string> bill = CreateBill(ctx, orgId, 0, shopDay.Date, SourcePosBill, foods);
            DBUtils.ExecuteBatch(ctx, bills.Select(b => new SqlObject(
                "INSERT INTO T_TALNOVEL_PosToPosSaleBill (POSBILLID, SHOPID, POSSALEBILLID) VALUES (@POSBILLID, @SHOPID, @POSSALEBILLID)",
                new List<SqlParam>
                {
                    new SqlParam("@POSBILLID", KDDbType.Int64, b["BILLID"]),
                    new SqlParam("@SHOPID", KDDbType.Int32, orgId),
                    new SqlParam("@POSSALEBILLID", KDDbType.Int64, bill.Key),
                })).ToList());
            Logger.Info("FoodSalesBillService", string.Format("组织{0}营业日期{1:yyyy-MM-dd}由{2}张POS账单生成食品销售清单{3}", orgId, shopDay, bills.Count, bill.Value));
        }

        /// <summary>
        /// 新增一张暂存（A）的食品销售清单及其分录（FFOODID、FQTY、FAMOUNT），返回内码与单据编号
        /// </summary>
        private static KeyValuePair<long, string> CreateBill(Context ctx, long orgId, long deptId, DateTime businessDate, string dataSource, List<DynamicObject> foods)
        {
            // Header and entry ids come from the table sequences before anything is inserted. The
            // bill number comes from NewBillNo.
            long fid = NewIds(ctx, "T_TALNOVEL_POSSalesBill", 1)[0];
            string billNo = NewBillNo(ctx);
            // Headers are written as drafts, with FDOCUMENTSTATUS A, FBILLMARK A and FISENDDAY 0.
            DBUtils.Execute(ctx, @"INSERT INTO T_TALNOVEL_POSSalesBill (FID, FBILLNO, FORGID, FDEPTID, FBUSINESSDATE, FBILLMARK, FISENDDAY, FDATASOURCE, FDOCUMENTSTATUS)
                VALUES (@FID, @FBILLNO, @FORGID, @FDEPTID, @FBUSINESSDATE, 'A', 0, @FDATASOURCE, 'A')", new List<SqlParam>
            {
                new SqlParam("@FID", KDDbType.Int64, fid),
                new SqlParam("@FBILLNO", KDDbType.String, billNo),
                new SqlParam("@FORGID", KDDbType.Int64, orgId),
                new SqlParam("@FDEPTID", KDDbType.Int64, deptId),
                new SqlParam("@FBUSINESSDATE", KDDbType.DateTime, businessDate),
                new SqlParam("@FDATASOURCE", KDDbType.String, dataSource),
            });
            // At least one id is requested even when there are no foods. In that case the batch is
            // empty and the header has no entries.
            List<long> entryIds = NewIds(ctx, "T_TALNOVEL_POSSalesBillEntry", Math.Max(foods.Count, 1));
            // Each food object must have FFOODID, FQTY and FAMOUNT, as produced by the callers'
            // queries or grouping.
            DBUtils.ExecuteBatch(ctx, foods.Select((f, i) => new SqlObject(
                "INSERT INTO T_TALNOVEL_POSSalesBillEntry (FENTRYID, FID, FSEQ, FFOODID, FQTY, FAMOUNT) VALUES (@FENTRYID, @FID, @FSEQ, @FFOODID, @FQTY, @FAMOUNT)",
                new List<SqlParam>
                {
                    new SqlParam("@FENTRYID", KDDbType.Int64, entryIds[i]),
                    new SqlParam("@FID", KDDbType.Int64, fid),
                    new SqlParam("@FSEQ", KDDbType.Int32, i + 1),
                    new SqlParam("@FFOODID", KDDbType.Int64, f["FFOODID"]),
                    new SqlParam("@FQTY", KDDbType.Decimal, f["FQTY"]),
                    new SqlParam("@FAMOUNT", KDDbType.Decimal, f["FAMOUNT"]),
                })).ToList());
            return new KeyValuePair<long, string>(fid, billNo);
        }

        private static string NewBillNo(Context ctx)
        {
            BusinessInfo info = new BusinessInfo();
            info.GetForm().Id = FormId;
            // A BusinessInfo carrying only the form id and one empty data object is passed to
            // GetBillNo, and the first returned number is used.
            return new BusinessDataService().GetBillNo(ctx, info, new[] { new DynamicObject(info.GetDynamicObjectType()) }, new Dictionary<string, object>(), "")[0].BillNo;
        }

        private static List<long> NewIds(Context ctx, string table, int count)
        {
            // Draws count ids from the named table's sequence through the platform's IDBService.
            return Kingdee.BOS.App.ServiceHelper.GetService<IDBService>().GetSequenceInt64(ctx, table, count).ToList();
        }

        private static List<SqlParam> OrgDayParams(int orgId, DateTime shopDay)
        {
            // The date parameter is passed as midnight of shopDay.
            return new List<SqlParam>
            {
                new SqlParam("@FORGID", KDDbType.Int32, orgId),
                new SqlParam("@FDATE", KDDbType.DateTime, shopDay.Date),
            };
        }

        private static bool Enter(string key)
        {
            lock (running)
            {
                // HashSet.Add returns false when the key is already present, which callers treat
                // as busy.
                return running.Add(key);
            }
        }

        private static void Leave(string key)
        {
            lock (running)
            {
                running.Remove(key);
            }
        }
    }
}
