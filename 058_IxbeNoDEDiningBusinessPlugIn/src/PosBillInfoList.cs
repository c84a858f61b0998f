/*
 * Serves as the list plug-in for POS bills. On opening it backfills bill source and bill type,
 * saves imported bills, and gives food rows that lack an order ID a new ID and a shop. A toolbar
 * button turns the selected bills into food sales lists, one per shop and business day. Before an
 * Excel import it validates the sheet, maps shop numbers to organization IDs, counts settlement
 * and food rows whose ID is 0 or blank, and draws that many sequence IDs. Food groups whose combo
 * children are out of place are reordered so each child follows its main dish, and only then are
 * IDs written, so each Check step must run before its Fix step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn {
    /// <summary>
    /// Hooks the platform's list events: initialization, load, filter preparation, toolbar clicks
    /// and data import each call into the private helpers below.
    /// </summary>
    [Description("POS账单单据列表插件")]
    public class PosBillInfoList : AbstractListPlugIn {
        #region 操作执行结果
        OperateResultCollection opResultS = new OperateResultCollection();
        Dictionary<string, string> strErrorMessage = new Dictionary<string, string>();
        #endregion 操作执行结果

        #region 已经复写的方法
        /// <summary>
        /// Handles the toolbar button that builds food sales lists. Selected bills are matched to
        /// POS_Bill rows, and bills already recorded in t_talnovel_postopossalebill for the same
        /// shop are dropped. The rest go to FoodSalesBillService once per shop and business day,
        /// with their bill IDs joined by commas. Any exception is shown as an error box rather than
        /// propagating.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e) {
            base.BarItemClick(e);
            try {
                // Upper-casing makes the key match whatever case the toolbar item was given.
                string barItemKey = e.BarItemKey.ToUpperInvariant();
                switch (barItemKey) {
                    case "TBCREATEPOSSALEBILL":
                        ListSelectedRowCollection rows = this.ListView.SelectedRowsInfo;
                        // With nothing selected the click is cancelled and no query runs.
                        if (rows.Count <= 0) {
                            e.Cancel = true;
                            return;
                        }

                        string[] primaryKey = rows.GetPrimaryKeyValues();
                        // The selected primary keys are passed as one int-table parameter and
                        // joined through fn_StrSplit in the SQL.
                        SqlParam[] param = new SqlParam[] { new SqlParam("@FID", KDDbType.udt_inttable, Array.ConvertAll(primaryKey, long.Parse)) };
                        // Returns one row per POS bill with its shop and business day; the NOT
                        // EXISTS clause skips bills that already have an entry for the same bill
                        // ID and shop.
                        string sql = @"select b.fid,b.fshopid,a.shopday,a.billid posbillid from POS_Bill a with(NOLOCK) 
                                                inner join POS_Billinfo b with(NOLOCK) on a.billid=b.billid and a.fshopid=b.fshopid 
                                                INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) T ON T.FId = b.fid
                                                where NOT EXISTS(select 1 from t_talnovel_postopossalebill c with(NOLOCK) where  a.billid = c.POSBILLID and a.fshopid = c.SHOPID)";
                        var dy = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, System.Data.CommandType.Text, param);
                        if (dy != null && dy.Count > 0) {
                            var foodService = new FoodSalesBillService();
                            // Grouping first by shop and then by day means each
                            // CreateFoodSalesBill call covers exactly one shop and one day; for
                            // example, three bills of shop 5, two on one day and one on the next,
                            // give two calls.
                            var dyGroup = dy.GroupBy(a => a["fshopid"].ToString());
                            bool isSuccess = true;
                            string failDateShopOrgId = "";
                            foreach (var item in dyGroup) {
                                var subDyGroup = item.GroupBy(a => a["shopday"].ToString());
                                foreach (var subItem in subDyGroup) {
                                    string billids = "";
                                    billids = string.Join(",", subItem.Select(k => k["posbillid"]));
                                    // The shop ID is read as an int and the day is round-tripped
                                    // through its string form into a DateTime; a failed call does
                                    // not stop the loop, so later shop-day groups are still
                                    // attempted.
                                    if (!foodService.CreateFoodSalesBill(this.Context, Convert.ToInt32(item.First()["fshopid"]), Convert.ToDateTime(subItem.First()["shopday"].ToString()), billids)) {
                                        isSuccess = false;
                                        // Each failure appends the shop ID followed directly by
                                        // the day text and a comma; the trailing comma is trimmed
                                        // when the message is built.
                                        failDateShopOrgId += item.First()["fshopid"].ToString() + subItem.First()["shopday"].ToString() + ",";
                                    }
                                }
                            }
                            // One failed group is enough to show the error instead of the success
                            // message, even when other groups succeeded.
                            if (!isSuccess) {
                                this.View.ShowErrMessage(string.Format("组织日期{0}食品销售清单生成失败！", failDateShopOrgId.TrimEnd(',')));
                                return;
                            }
                            this.View.ShowMessage("食品销售清单生成成功！");
                        } else {
                            // An empty result means every selected bill already has a record, or
                            // none matched a POS_Bill row.
                            this.View.ShowMessage("所选数据都已生成食品销售清单！");
                        }
                        break;
                }
            } catch (Exception ex) {
                this.View.ShowErrMessage(ex.Message, "", MessageBoxType.Error);
            }
        }
        /// <summary>
        /// 界面初始化事件
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e) {
            // Both backfills run on every opening of the list, before the base initialization;
            // bills they cannot match keep an empty source or a type of 0 and are tried again next
            // time.
            UpdateBillSource();
            UpdateBillTypeID();
            base.OnInitialize(e);
        }

        /// <summary>
        /// 视图加载
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // Saving imported bills comes before the food fix, so food rows that the save leaves
            // with ORDERID and FSHOPID both 0 are numbered during the same load.
            InsertPosBillAfterImportExcel();
            UpdateToFixPosBillFood();
        }

        /// <summary>
        /// 准备过滤条件，用户点过滤会处发
        /// </summary>
        /// <param name="e"></param>
        public override void PrepareFilterParameter(FilterArgs e) {
            base.PrepareFilterParameter(e);
            // Rows of balance type BAMT are filtered out only when the settlement entry is part of
            // the selection.
            if (e.SelectedEntities.Count(x => x.Key == "FEntityBalance") > 0) {
                // An empty filter gets the condition without a leading AND, which would otherwise
                // make the SQL invalid.
                if (string.IsNullOrEmpty(e.FilterString)) {
                    e.FilterString += " t1.BLNCTYPE <> 'BAMT' ";
                    return;
                }
                e.FilterString += " AND t1.BLNCTYPE <> 'BAMT' ";
            }
        }
        #endregion 已经复写的方法

        #region 自定义方法

        /// <summary>
        /// 导入Execl插入账单
        /// </summary>
        private void InsertPosBillAfterImportExcel() {
            PosBillInfoServiceHelper.SavePosBillAfterImportExcel(this.Context);
        }

        /// <summary>
        /// 更新食品内码和门店
        /// </summary>
        private void UpdateToFixPosBillFood() {
            // Both columns being 0 marks a food row that still needs an order ID and a shop.
            string sql = @"SELECT FENTRYID FROM POS_BILLFOOD WHERE ORDERID = 0 AND FSHOPID = 0";
            var dys = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (dys.Count > 0) {
                // One sequence ID is drawn per row found, so orderIds lines up with dys by
                // position.
                var orderIds = GetSequenceID("POS_billFood_OrderId", dys.Count);
                int index = 0;
                foreach (var dy in dys) {
                    // Each row is updated by its own statement, taking the shop from the parent
                    // bill through FID and the next ID from the list.
                    sql = string.Format(@"UPDATE BF SET BF.ORDERID = {0}, BF.FSHOPID = BI.FSHOPID FROM POS_BILLFOOD BF
INNER JOIN POS_BILLINFO BI ON BF.FID = BI.FID
WHERE BF.FENTRYID = {1}", orderIds[index], dy["FENTRYID"]);
                    DBUtils.Execute(this.Context, sql);
                    index++;
                }
            }
        }

        /// <summary>
        /// 导入前验证处理数据
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeImportData(BeforeImportDataArgs e) {
            // Prepares the sheet before the platform imports it. One table means a single
            // flattened sheet, checked by CheckDataRow and fixed by FixDatatable. More than one
            // table means separate head, settlement and food tables looked up by caption. In both
            // cases the count of rows needing a new ID decides how many sequence IDs are drawn,
            // and each list must cover every row the Fix methods flag.
            base.BeforeImportData(e);
            // An import with no tables is left untouched.
            if (e.DataSource.Tables.Count <= 0) {
                return;
            }
            if (e.DataSource.Tables.Count == 1) {
                var dtDetail = e.DataSource.Tables[0];

                if (dtDetail.Rows.Count <= 0) {
                    return;
                }
                // Item1 is the settlement-row count, Item2 the food-row count and Item3 the food
                // groups that need reordering, keyed by the index of their first row.
                var foodTup = CheckDataRow(dtDetail);
                var foodIds = GetSequenceID("POS_billFood_OrderId", foodTup.Item2);
                var blncIds = GetSequenceID("POS_BillBalance_BlncID", foodTup.Item1);
                FixDatatable(dtDetail, blncIds, foodIds, foodTup.Item3);
            }
            if (e.DataSource.Tables.Count > 1) {
                // Tables are found by their captioned names; the head table must exist, while the
                // food table may be absent or empty.
                var dtBillHead = e.DataSource.Tables["单据头(FBillHead)"];
                var dtBlnc = e.DataSource.Tables["结算方式(FEntityBalance)"];

                if (dtBillHead.Rows.Count <= 0) {
                    return;
                }

                // The head check builds the map from bill-head key to shop ID that the settlement
                // and food checks use to fill in the shop of new rows.
                var shopDic = CheckBillHeadDataRow(dtBillHead);
                int blncCount = CheckBlncDataRow(dtBlnc, shopDic);

                var dt = e.DataSource.Tables["食品(FEntityFood)"];
                if (dt != null && dt.Rows.Count > 0) {
                    var foodTup = CheckFoodDataRow(dt, shopDic);
                    var foodIds = GetSequenceID("POS_billFood_OrderId", foodTup.Item1);
                    FixFoodDatatable(dt, foodIds, foodTup.Item2);
                }
                // Settlement IDs are drawn even when the food table is missing; with a count of 0
                // the list is empty and FixBlncDatatable returns at once.
                var blncIds = GetSequenceID("POS_BillBalance_BlncID", blncCount);
                FixBlncDatatable(dtBlnc, blncIds);
            }
        }

        /// <summary>
        /// 检查是否存在套餐子菜品
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private Tuple<int, int, Dictionary<int, DataTable>> CheckDataRow(DataTable dt) {
            // Walks the flattened sheet once. It stops with an exception listing every missing
            // required column and resolves each shop number to an organization ID. Settlement and
            // food rows whose ID is 0 or blank get that shop and are counted. It also collects
            // runs of consecutive rows that have a food number. A run is kept only if a row with a
            // main-food value is first in its run, or has above it any row that is neither its
            // main dish nor another child of that dish.
            int rowIndex = 0;
            int abnormalFoodRowIndex = -1;
            Dictionary<int, DataTable> abnormalFoodDic = new Dictionary<int, DataTable>();
            DataTable abnormalDt = new DataTable();
            bool isAbnormal = false;

            int blncCount = 0;
            int foodCount = 0;

            var dys = GetOrgDynamicOjbectCollection();
            string orgNo = string.Empty;
            string shopid = string.Empty;

            foreach (DataRow dr in dt.Rows) {
                string ex = string.Empty;
                if (!dr.Table.Columns.Contains("FBillID")) {
                    ex += "引入模板没有账单ID列（追加时，默认值0）\n";
                }
                if (!dr.Table.Columns.Contains("FBlncID")) {
                    ex += "引入模板没有结算方式内码列（追加时，默认值0或留空）\n";
                }
                if (!dr.Table.Columns.Contains("FBlncShopID")) {
                    ex += "引入模板没有结算方式门店编码列（追加时，默认值0）\n";
                }
                if (dr.Table.Columns.Contains("FEntityFood")) {
                    if (!dr.Table.Columns.Contains("FFoodID")) {
                        ex += "引入模板没有食品编码列\n";
                    }
                    if (!dr.Table.Columns.Contains("FMainFoodID")) {
                        ex += "引入模板没有食品套餐名称列\n";
                    }
                    if (!dr.Table.Columns.Contains("FOrderID")) {
                        ex += "引入模板没有食品内码列（追加时，默认值0或留空）\n";
                    }
                    if (!dr.Table.Columns.Contains("FFoodShopID")) {
                        ex += "引入模板没有食品门店编码列（追加时，默认值0）\n";
                    }
                }

                if (!dr.Table.Columns.Contains("FSHOPID")) {
                    ex += "引入模板没有营业组织列\n";
                }

                if (!string.IsNullOrEmpty(ex)) {
                    throw new Exception(ex);
                }

                // The shop number is looked up only when it changes, and rows with a blank shop
                // cell inherit the previous row's shop; an unknown number aborts the import.
                if (dr["FSHOPID"] != DBNull.Value && dr["FSHOPID"].ToString() != orgNo) {
                    orgNo = dr["FSHOPID"].ToString();
                    var dy = dys.Where(x => x["FNUMBER"].ToString() == orgNo).FirstOrDefault();
                    if (dy == null) {
                        throw new Exception("不存在门店编码" + orgNo);
                    }
                    shopid = dy["FSHOPID"].ToString();
                }

                // Rows are counted with the same test the Fix step uses later, so the number of
                // IDs drawn matches the number of rows that will receive one.
                if (this.CheckBlncValueZero(dr, rowIndex)) {
                    blncCount++;
                    dr["FBlncShopID"] = shopid;
                }
                if (this.CheckFoodValueZero(dr, rowIndex)) {
                    foodCount++;
                    dr["FFoodShopID"] = shopid;
                }

                // A row with a food number extends the current run; the first such row fixes the
                // run's key in abnormalFoodRowIndex.
                if (dr["FFoodID"] != DBNull.Value) {
                    if (abnormalDt.Rows.Count == 0) {
                        abnormalDt = new DataTable();
                        abnormalDt = dt.Clone();
                    }
                    abnormalDt.ImportRow(dr);
                    if (abnormalFoodRowIndex == -1) {
                        abnormalFoodRowIndex = rowIndex;//异常数据行号
                    }
                    // On the last row the loop continues before the main-food check when an earlier
                    // row in the run already set isAbnormal; otherwise the final row is recorded
                    // after the main-food check.
                    if (rowIndex == dt.Rows.Count - 1 && isAbnormal) {//异常数据在最后一行
                        if (abnormalDt.Rows.Count > 0) {
                            abnormalFoodDic.Add(abnormalFoodRowIndex, abnormalDt);
                        }
                        continue;
                    }
                } else {
                    // A row without a food number closes the run: the run is stored only if
                    // flagged, and the state is reset for the next run.
                    if (abnormalDt.Rows.Count > 0) {//一条账单数据异常
                        if (isAbnormal) {
                            abnormalFoodDic.Add(abnormalFoodRowIndex, abnormalDt);
                        }
                        abnormalDt = new DataTable();
                    }

                    //初始化数据行，验证下一条账单数据
                    abnormalFoodRowIndex = -1;
                    isAbnormal = false;
                }

                //一条单子行验证前面是否都存在主菜
                if (dr["FFoodID"] != DBNull.Value && dr["FMainFoodID"] != DBNull.Value && !isAbnormal) {
                    // A main-food value on the run's first row has nothing above it to match, so
                    // the run is flagged.
                    if (abnormalFoodRowIndex == rowIndex) {//当前行数
                        isAbnormal = true;//主菜数据不对,不存在
                    } else {
                        string mainFoodID = dr["FMainFoodID"].ToString().Trim();
                        // Each earlier row back to the run's start must be either the main dish
                        // itself or another child of the same dish.
                        for (int i = rowIndex - 1; i >= abnormalFoodRowIndex; i--) {
                            if (mainFoodID != dt.Rows[i]["FFoodID"].ToString().Trim()) {
                                if (dt.Rows[i]["FMainFoodID"] == DBNull.Value || dt.Rows[i]["FMainFoodID"].ToString().Trim() != mainFoodID) {
                                    isAbnormal = true;//主菜数据不对,不存在
                                    break;
                                }
                            }
                        }
                    }
                }
                if (rowIndex == dt.Rows.Count - 1 && isAbnormal && abnormalDt.Rows.Count > 0) {//异常数据在最后一行
                    abnormalFoodDic.Add(abnormalFoodRowIndex, abnormalDt);
                }
                rowIndex++;

            }
            return Tuple.Create(blncCount, foodCount, abnormalFoodDic);
        }

        /// <summary>
        /// 检查单据头有需要传参的属性
        /// </summary>
        private Dictionary<string, string> CheckBillHeadDataRow(DataTable dt) {
            // Maps each head row's bill-head key to the organization ID of its shop number. A
            // missing column or an unknown shop number aborts the import, and a repeated bill-head
            // key throws from Dictionary.Add.
            Dictionary<string, string> shopDic = new Dictionary<string, string>();
            var dys = GetOrgDynamicOjbectCollection();
            string orgNo = string.Empty;

            foreach (DataRow dr in dt.Rows) {
                string ex = string.Empty;
                if (!dr.Table.Columns.Contains("FBillID")) {
                    ex += "引入模板单据头没有账单ID列（追加时，默认值0）\n";
                }
                if (!dr.Table.Columns.Contains("FSHOPID")) {
                    ex += "引入模板单据头没有营业组织列\n";
                }
                if (!string.IsNullOrEmpty(ex)) {
                    throw new Exception(ex);
                }

                orgNo = dr["FSHOPID"].ToString();
                var dy = dys.Where(x => x["FNUMBER"].ToString() == orgNo).FirstOrDefault();
                if (dy == null) {
                    throw new Exception("不存在门店编码" + orgNo);
                }
                shopDic.Add(dr["FBillHead(JALMEREN_POSBILLINFO)"].ToString(), dy["FSHOPID"].ToString());
            }
            return shopDic;
        }

        /// <summary>
        /// 检查结算方式数据行，返回需新增的结算方式数量
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="shopDic"></param>
        private int CheckBlncDataRow(DataTable dt, Dictionary<string, string> shopDic) {
            // Counts settlement rows whose ID is 0 or blank and gives each the shop of its bill
            // head; a row whose bill-head key is not in shopDic throws KeyNotFoundException.
            int blncCount = 0;
            int rowIndex = 0;
            foreach (DataRow dr in dt.Rows) {
                string ex = string.Empty;
                if (!dr.Table.Columns.Contains("FBlncID")) {
                    ex += "引入模板没有结算方式内码列（追加时，默认值0或留空）\n";
                }
                if (!dr.Table.Columns.Contains("FBlncShopID")) {
                    ex += "引入模板没有结算方式门店编码列（追加时，默认值0）\n";
                }

                if (!string.IsNullOrEmpty(ex)) {
                    throw new Exception(ex);
                }

                if (this.CheckBlncValueZero(dr, rowIndex)) {
                    blncCount++;
                    dr["FBlncShopID"] = shopDic[dr["FBillHead(JALMEREN_POSBILLINFO)"].ToString()];
                }
                rowIndex++;
            }
            return blncCount;
        }

        /// <summary>
        /// 是否存在套餐子菜品
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="shopDic"></param>
        private Tuple<int, Dictionary<int, DataTable>> CheckFoodDataRow(DataTable dt, Dictionary<string, string> shopDic) {
            // Applies the same grouping and main-dish check as CheckDataRow, but a group is a run
            // of consecutive rows sharing a bill-head key rather than a run of rows with a food
            // number. Column checks run only when the table has an FEntityFood column.
            int rowIndex = 0;
            int abnormalFoodRowIndex = -1;
            Dictionary<int, DataTable> abnormalFoodDic = new Dictionary<int, DataTable>();
            DataTable abnormalDt = new DataTable();
            bool isAbnormal = false;

            int foodCount = 0;

            string firstBillheadID = string.Empty;

            foreach (DataRow dr in dt.Rows) {
                string ex = string.Empty;
                if (dr.Table.Columns.Contains("FEntityFood")) {
                    if (!dr.Table.Columns.Contains("FFoodID")) {
                        ex += "引入模板没有食品编码列\n";
                    }
                    if (!dr.Table.Columns.Contains("FMainFoodID")) {
                        ex += "引入模板没有食品套餐名称列\n";
                    }
                    if (!dr.Table.Columns.Contains("FOrderID")) {
                        ex += "引入模板没有食品内码列（追加时，默认值0或留空）\n";
                    }
                    if (!dr.Table.Columns.Contains("FFoodShopID")) {
                        ex += "引入模板没有食品门店编码列（追加时，默认值0）\n";
                    }
                }

                if (!string.IsNullOrEmpty(ex)) {
                    throw new Exception(ex);
                }


                // New food rows get the shop of their bill head from shopDic.
                if (this.CheckFoodValueZero(dr, rowIndex)) {
                    foodCount++;
                    dr["FFoodShopID"] = shopDic[dr["FBillHead(JALMEREN_POSBILLINFO)"].ToString()];
                }

                // The first row opens the first group at index 0.
                if (rowIndex == 0) {
                    firstBillheadID = dr["FBillHead(JALMEREN_POSBILLINFO)"].ToString();//赋第一个账单ID
                    abnormalFoodRowIndex = 0;
                }

                // Rows of the current bill take this branch. The first row of a later bill starts
                // a new group at its own index and becomes the current bill.
                if (dr["FBillHead(JALMEREN_POSBILLINFO)"].ToString() == firstBillheadID) {
                    if (abnormalDt.Rows.Count == 0) {
                        abnormalDt = new DataTable();
                        abnormalDt = dt.Clone();
                    }
                    abnormalDt.ImportRow(dr);
                    if (rowIndex == dt.Rows.Count - 1 && isAbnormal) {//异常数据在最后一行
                        if (abnormalDt.Rows.Count > 0) {
                            abnormalFoodDic.Add(abnormalFoodRowIndex, abnormalDt);
                        }
                        continue;
                    }
                } else {
                    if (abnormalDt.Rows.Count > 0) {//一条账单数据异常
                        if (isAbnormal) {
                            abnormalFoodDic.Add(abnormalFoodRowIndex, abnormalDt);
                        }
                        abnormalDt = new DataTable();
                    }
                    //初始化数据行，验证下一条账单数据
                    abnormalFoodRowIndex = rowIndex;
                    isAbnormal = false;
                    firstBillheadID = dr["FBillHead(JALMEREN_POSBILLINFO)"].ToString();
                    abnormalDt = dt.Clone();
                    abnormalDt.ImportRow(dr);
                }

                //一条单子行验证前面是否都存在主菜
                if (dr["FFoodID"] != DBNull.Value && dr["FMainFoodID"] != DBNull.Value && !isAbnormal) {
                    if (abnormalFoodRowIndex == rowIndex) {//当前行数
                        isAbnormal = true;//主菜数据不对,不存在
                    } else {
                        string mainFoodID = dr["FMainFoodID"].ToString().Trim();
                        for (int i = rowIndex - 1; i >= abnormalFoodRowIndex; i--) {
                            if (mainFoodID != dt.Rows[i]["FFoodID"].ToString().Trim()) {
                                if (dt.Rows[i]["FMainFoodID"] == DBNull.Value || dt.Rows[i]["FMainFoodID"].ToString().Trim() != mainFoodID) {
                                    isAbnormal = true;//主菜数据不对,不存在
                                    break;
                                }
                            }
                        }
                    }
                }
                if (rowIndex == dt.Rows.Count - 1 && isAbnormal && abnormalDt.Rows.Count > 0) {//异常数据在最后一行
                    abnormalFoodDic.Add(abnormalFoodRowIndex, abnormalDt);
                }
                rowIndex++;
            }
            return Tuple.Create(foodCount, abnormalFoodDic);
        }

        /// <summary>
        /// 整理套餐子菜品顺序并分配结算方式和食品内码
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="blncIds"></param>
        /// <param name="foodIds"></param>
        /// <param name="abnormalFoodDic"></param>
        private void FixDatatable(DataTable dt, List<long> blncIds, List<long> foodIds, Dictionary<int, DataTable> abnormalFoodDic) {
            // Runs in two passes. The first rebuilds each flagged group so that every main dish,
            // or dish with no main-food value, is followed by its children, while a child whose
            // main dish is absent stays where it falls. The second copies the rebuilt rows back
            // over the sheet from each group's start index. It then hands out settlement and food
            // IDs in row order to rows whose ID is 0 or blank.
            int blncIndex = 0;
            int foodIndex = 0;

            int rowIndex = 0;

            var keys = new List<int>(abnormalFoodDic.Keys);
            for (int i = 0; i < abnormalFoodDic.Keys.Count; i++) {//一笔订单
                int fRowIndex = keys[i];
                var abDt = abnormalFoodDic[fRowIndex];
                var tempDt = abDt.Clone();

                foreach (DataRow dr in abDt.Rows) {
                    if (dr["FMainFoodID"] != DBNull.Value) {
                        // Worked example: group A (no main), B (main C), C (main C) becomes A, C,
                        // B. A is copied with no children, B is skipped because C is present, and
                        // C is copied followed by B.
                        if (dr["FMainFoodID"].ToString() == dr["FFoodID"].ToString()) {
                            this.ImportFoodAndFoodDetail(tempDt, abnormalFoodDic[fRowIndex], dr);
                        } else if (this.HasNotMainFood(abnormalFoodDic[fRowIndex], dr)) {
                            tempDt.ImportRow(dr);
                        }
                    } else {
                        this.ImportFoodAndFoodDetail(tempDt, abnormalFoodDic[fRowIndex], dr);
                    }
                }
                abnormalFoodDic[fRowIndex] = tempDt.Copy();
            }

            int billIndex = 0;
            rowIndex = 0;
            int abBillIndex = 0;
            int abnormalDtCount = 0;
            foreach (DataRow dr in dt.Rows) {
                // Reaching a group's start index switches to that group and restarts the position
                // within it; rows past the group's length keep their values.
                if (abnormalFoodDic.ContainsKey(rowIndex)) {
                    abBillIndex = rowIndex;
                    billIndex = 0;
                    abnormalDtCount = abnormalFoodDic[abBillIndex].Rows.Count;
                }
                if (billIndex < abnormalDtCount) {
                    // Replacing the whole ItemArray moves every column of the row, header and
                    // settlement values included, not just the food columns.
                    dr.ItemArray = abnormalFoodDic[abBillIndex].Rows[billIndex].ItemArray;
                    billIndex++;
                }

                // IDs are assigned after the reordering, so they follow the new row order; the
                // lists drawn earlier must cover every row flagged here, or the indexer throws.
                if (this.CheckBlncValueZero(dr, rowIndex)) {
                    dr["FBlncID"] = blncIds[blncIndex];
                    blncIndex++;
                }
                if (this.CheckFoodValueZero(dr, rowIndex)) {
                    dr["FOrderID"] = foodIds[foodIndex];
                    foodIndex++;
                }

                rowIndex++;
            }
        }

        /// <summary>
        /// 分配结算方式内码
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="blncIds"></param>
        private void FixBlncDatatable(DataTable dt, List<long> blncIds) {
            int blncIndex = 0;
            int rowIndex = 0;
            // No IDs means no row was counted as new, so nothing is assigned.
            if (blncIds.Count <= 0) {
                return;
            }
            foreach (DataRow dr in dt.Rows) {
                if (this.CheckBlncValueZero(dr, rowIndex)) {
                    dr["FBlncID"] = blncIds[blncIndex];
                    blncIndex++;
                }
                rowIndex++;
            }
        }

        /// <summary>
        /// 整理套餐子菜品顺序并分配食品内码
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="foodIds"></param>
        /// <param name="abnormalFoodDic"></param>
        private void FixFoodDatatable(DataTable dt, List<long> foodIds, Dictionary<int, DataTable> abnormalFoodDic) {
            // Food-only form of FixDatatable used for the multi-table import: the same two passes,
            // without settlement IDs.
            int foodIndex = 0;

            int rowIndex = 0;

            var keys = new List<int>(abnormalFoodDic.Keys);

            // The method ends early when there is nothing to reorder and no ID to assign; with
            // groups but no IDs, the reordering still runs.
            if (foodIds.Count <= 0 && abnormalFoodDic.Keys.Count <= 0) {
                return;
            }
            for (int i = 0; i < abnormalFoodDic.Keys.Count; i++) {//一笔订单
                int fRowIndex = keys[i];
                var abDt = abnormalFoodDic[fRowIndex];
                var tempDt = abDt.Clone();

                foreach (DataRow dr in abDt.Rows) {
                    if (dr["FMainFoodID"] != DBNull.Value) {
                        if (dr["FMainFoodID"].ToString() == dr["FFoodID"].ToString()) {
                            this.ImportFoodAndFoodDetail(tempDt, abnormalFoodDic[fRowIndex], dr);
                        } else if (this.HasNotMainFood(abnormalFoodDic[fRowIndex], dr)) {
                            tempDt.ImportRow(dr);
                        }
                    } else {
                        this.ImportFoodAndFoodDetail(tempDt, abnormalFoodDic[fRowIndex], dr);
                    }
                }
                abnormalFoodDic[fRowIndex] = tempDt.Copy();
            }

            int billIndex = 0;
            rowIndex = 0;
            int abBillIndex = 0;
            int abnormalDtCount = 0;
            foreach (DataRow dr in dt.Rows) {
                if (abnormalFoodDic.ContainsKey(rowIndex)) {
                    abBillIndex = rowIndex;
                    billIndex = 0;
                    abnormalDtCount = abnormalFoodDic[abBillIndex].Rows.Count;
                }
                if (billIndex < abnormalDtCount) {
                    dr.ItemArray = abnormalFoodDic[abBillIndex].Rows[billIndex].ItemArray;
                    billIndex++;
                }

                if (this.CheckFoodValueZero(dr, rowIndex)) {
                    dr["FOrderID"] = foodIds[foodIndex];
                    foodIndex++;
                }

                rowIndex++;
            }
        }

        /// <summary>
        /// 添加食品和套菜主题菜
        /// </summary>
        /// <param name="tempDt"></param>
        /// <param name="abDt"></param>
        /// <param name="dr"></param>
        private void ImportFoodAndFoodDetail(DataTable tempDt, DataTable abDt, DataRow dr) {
            // Appends the dish and then every other row of the group whose main-food value equals
            // its food number. A dish with no such rows is rejected when POS_FOODCOMBINE lists it
            // as a combo for the row's shop.
            tempDt.ImportRow(dr);
            // Filtering out dr itself keeps a main dish that names itself as its main from being
            // appended twice.
            var rows = abDt.Select(" FMainFoodID = '" + dr["FFoodID"].ToString() + "'").Where(r => r != dr).ToArray();

            if (rows.Length <= 0 && this.GetFoodCombineCount(dr["FFoodID"].ToString(), dr["FFoodShopID"].ToString()) > 0) {
                throw new Exception(string.Format("数据行FEntityFood={0}是套餐，但没有明细菜品！", dr["FEntityFood"]));
            }

            foreach (DataRow r in rows) {
                tempDt.ImportRow(r);
            }
        }

        /// <summary>
        /// 是否没有主菜
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dr"></param>
        private bool HasNotMainFood(DataTable dt, DataRow dr) {
            // Returns true when no row of the group carries the food number this row names as its
            // main dish; the Fix methods keep such a child in its own position.
            var rows = dt.Select(" FFoodID = '" + dr["FMainFoodID"].ToString() + "'");
            if (rows.Length <= 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts combo component rows for a food number under one using organization, so a
        /// positive result means the food is a combo there.
        /// </summary>
        private int GetFoodCombineCount(string foodNo, string orgID) {
            string sql = @"SELECT COUNT(1) FROM POS_FOODDEF DEF 
INNER JOIN POS_FOODCOMBINE C ON DEF.FOODID = C.FOODID 
WHERE DEF.FNUMBER = @FoodNo AND DEF.FUSEORGID = @OrgID";
            return DBUtils.ExecuteScalar(this.Context, sql, 0,
                new SqlParam("@FoodNo", KDDbType.String, foodNo),
                new SqlParam("@OrgID", KDDbType.String, orgID));
        }

        /// <summary>
        /// 检查结算方式内码是否为0, 0为E10新增上去
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private bool CheckBlncValueZero(DataRow dr, int rowIndex) {
            return this.CheckValueIsZero(dr, "FBlncID", "FEntityBalance", rowIndex);
        }

        /// <summary>
        /// 检查判断食品内码是否为0,为0说明E10新增上去
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private bool CheckFoodValueZero(DataRow dr, int rowIndex) {
            return this.CheckValueIsZero(dr, "FOrderID", "FEntityFood", rowIndex);
        }

        /// <summary>
        /// 检查值是否为0
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="key"></param>
        /// <param name="pkKey"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private bool CheckValueIsZero(DataRow dr, string key, string pkKey, int rowIndex) {
            try {
                // The && binds tighter than ||, so a row counts as new when the ID text is 0, or
                // when the entry key column has text and the ID cell is DBNull. Example: FOrderID
                // empty with FEntityFood 3 gives true, while FOrderID 57 gives false.
                if (dr[key].ToString().Trim() == "0" || !string.IsNullOrEmpty(dr[pkKey].ToString().Trim()) && dr[key] == DBNull.Value) {
                    return true;
                }
                return false;
            } catch (Exception) {
                // A missing column or any other failure in the test is reported with the
                // zero-based row index and the column name.
                throw new Exception(string.Format("行号{0}的{1}列无法转换成正数0，请检查EXCEL！", rowIndex, key));
            }
        }

        /// <summary>
        /// 门店信息
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetOrgDynamicOjbectCollection() {
            // All organizations are loaded with number and ID and filtered in memory; each check
            // method loads them again.
            string sql = @"SELECT FORGID AS FSHOPID,FNUMBER FROM T_ORG_ORGANIZATIONS";
            return DBUtils.ExecuteDynamicObject(this.Context, sql);
        }

        /// <summary>
        /// Fills an empty bill source on POS bills from POS_BILLSOURCE by shop and bill ID,
        /// translated through assistant data entries by number. With no match the source is written
        /// as an empty string again, so the row is retried on the next opening.
        /// </summary>
        private void UpdateBillSource() {
            string sql = @"/*dialect*/ UPDATE A
SET FBILLSOURCEID = ISNULL(AD.FENTRYID, '')
FROM POS_BILLINFO A
  LEFT JOIN POS_BILLSOURCE BS ON BS.FShopID = A.FSHOPID and BS.FBILLID = A.BILLID
  LEFT JOIN T_BAS_ASSISTANTDATAENTRY AD ON BS.FBILLSOURCENO = AD.FNUMBER AND AD.FID = '5b4fffeb224e45'
WHERE ISNULL(A.FBILLSOURCEID, '') = '' ";
            DBUtils.Execute(this.Context, sql);
        }

        /// <summary>
        /// Sets the bill type of bills still at 0 from POS_BillTypeID by shop and bill ID.
        /// Unmatched bills stay at 0, and the IF EXISTS guard skips the update when none are left.
        /// </summary>
        private void UpdateBillTypeID() {
            //更新账单类型
            string sql = @"/*dialect*/IF EXISTS (SELECT * FROM POS_BILLInfo WHERE FPOSBILLTYPEID = 0) BEGIN
UPDATE A SET FPOSBILLTYPEID = ISNULL(B.TypeID, 0) 
 FROM POS_BILLInfo A
   LEFT JOIN POS_BillTypeID B ON B.FShopID = A.FSHOPID AND B.BillID = A.BILLID
 WHERE FPOSBILLTYPEID = 0 END";
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// Draws count values from the named database sequence and prefixes each with the current
        /// date as yyMMdd before parsing it as a long, so a sequence value of 57 becomes the six
        /// date digits followed by 57. Values keep their own length without padding, and the result
        /// fits in a long only while the sequence value has at most 13 digits. A count of 0 or less
        /// returns an empty list without touching the sequence.
        /// </summary>
        private List<long> GetSequenceID(string key, int count) {
            var list = new List<long>();
            if (count <= 0) {
                return list;
            }
            IDBService dBService = ServiceFactory.GetService<IDBService>(Context);
            var values = dBService.GetSequenceInt64(Context, key, count);
            foreach (var value in values) {
                list.Add(Convert.ToInt64(DateTime.Now.ToString("yyMMdd") + value.ToString()));
            }
            return list;
        }
        #endregion 自定义方法
    }
}
