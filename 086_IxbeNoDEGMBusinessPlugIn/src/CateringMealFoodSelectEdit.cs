/*
 * Builds and runs a pick-list form for food items, and returns the rows the user checks to the
 * form that opened it. On opening, the food lines for an organisation and one of five recipe
 * tables are loaded through a chain of SQL steps in session tables. The per-material cost lines
 * are summed per food, a profit rate is derived, and the grid is filled sorted by that rate. A
 * copy of the filled grid is kept so the search button can rebuild the grid from it.
 * Double-clicking a row or the return toolbar item sends the checked rows back and closes the
 * form.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Util;
using IxbeNo.DE.GM.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.GM.Business.PlugIn
{
    /// <summary>
    /// Form plug-in over the entry grid "FEntity". The grid is filled once in AfterBindData,
    /// searched in ButtonClick, and read back by GetlistData when the form returns.
    /// </summary>
    [Description("报餐食品选择表单插件")]
    public class CateringMealFoodSelectEdit : AbstractDynamicFormPlugIn
    {

        /// <summary>
        /// Snapshot of the grid rows as they stood right after the first fill. FilterEntity always
        /// rebuilds from this copy, so one search never narrows the next. If FillEntity found no
        /// data, this holds whatever FEntity held at that point.
        /// </summary>
        private Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection entityData;

        /// <summary>
        /// Loads the grid from the two custom open parameters, then takes the snapshot. The fill
        /// must finish before the copy is made, or the snapshot would miss the computed rows.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // A null orgId parameter converts to 0 through Convert.ToInt64. A null mealTimes
            // parameter would throw on ToString.
            Int64 orgId = Convert.ToInt64(View.OpenParameter.GetCustomParameter("orgId"));
            string mealTimes = View.OpenParameter.GetCustomParameter("mealTimes").ToString();

            //填充数据
            FillEntity(this.Context, orgId, mealTimes);

            // The copy is taken so that later DeleteEntryData calls on the live grid leave the
            // search source intact.
            entityData = ObjectUtils.CreateCopy(View.Model.DataObject["FEntity"]) as Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection;
        }
        /// <summary>
        /// Only the "FQuery" button is handled, and its key is matched without regard to case.
        /// </summary>
        public override void ButtonClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            //查询
            if (StringUtils.EqualsIgnoreCase(e.Key, "FQuery"))
            {
                // An empty search box becomes "", which FilterEntity treats as "show every row".
                string search = View.Model.GetValue("FSearch") == null ? "" : View.Model.GetValue("FSearch").ToString();

                this.FilterEntity(search);
            }
        }
        /// <summary>
        /// Double-clicking any row returns all checked rows, not the row that was clicked. An empty
        /// list is returned when nothing is checked.
        /// </summary>
        public override void EntityRowDoubleClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.EntityRowClickEventArgs e)
        {
            base.EntityRowDoubleClick(e);

            // The result is handed to the parent before Close, so the parent receives it when the
            // form closes.
            View.ReturnToParentWindow(new Kingdee.BOS.Core.DynamicForm.FormResult(GetlistData()));
            View.Close();
        }
        /// <summary>
        /// Toolbar keys are upper-cased before matching, so the comparison ignores case. Keys other
        /// than the two listed do nothing.
        /// </summary>
        public override void BarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            // TBRETURNDATA behaves like a row double-click. TBEXIT closes without passing any
            // result to the parent.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBRETURNDATA":
                    View.ReturnToParentWindow(new Kingdee.BOS.Core.DynamicForm.FormResult(GetlistData()));
                    View.Close();
                    break;

                case "TBEXIT":
                    View.Close();
                    break;

            }
        }
        /// <summary>
        /// 填充数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="mealTimes"></param>
        private void FillEntity(Context ctx, Int64 orgId, string mealTimes)
        {
            //获取食品信息
            Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection dyColl = GetFoodInfo(ctx, orgId, mealTimes);
            // With no source rows the grid is left exactly as it was, because the DeleteEntryData
            // below is never reached.
            if (dyColl == null || dyColl.Count == 0)
            {
                return;
            }

            // Each source row is one material line of a food's BOM. Grouping on the eight
            // food-level columns collapses those lines into one row per food, department, kind,
            // BOM, price, weight, unit and flag combination. FMEALNUMBERCHECK arrives as a char
            // value and is turned into a bool through an int, so "1" becomes true and "0" becomes
            // false.
            var results = from p in dyColl
                          group p by new
                          {
                              FDeptID = Convert.ToInt32(p["FDeptID"]),
                              FFoodKindID = Convert.ToInt32(p["FFoodKindID"]),
                              FFoodID = Convert.ToInt32(p["FFoodID"]),
                              FFoodBOMID = Convert.ToInt32(p["FFoodBOMID"]),
                              FPrice = Convert.ToDecimal(p["FPrice"]),
                              FFoodWeight = Convert.ToDecimal(p["FFoodWeight"]),
                              FUnitID = Convert.ToInt32(p["FUnitID"]),
                              FMEALNUMBERCHECK = Convert.ToBoolean(Convert.ToInt32(p["FMEALNUMBERCHECK"])),
                          } into s
                          select new
                          {
                              // The cost is the sum over the food's material lines of FQty ×
                              // FOrderPrice ÷ FRate. When FRate is 0, meaning no unit conversion
                              // was found, it is FQty × FOrderPrice instead. For example, a line
                              // with FQty 2, FOrderPrice 10 and FRate 4 adds 5, and the same line
                              // with FRate 0 adds 20.
                              FDeptID = s.Key.FDeptID,
                              FFoodKindID = s.Key.FFoodKindID ,
                              FFoodID = s.Key.FFoodID ,
                              FFoodBOMID = s.Key.FFoodBOMID ,
                              FFoodSalePrice = s.Key.FPrice,
                              FFoodWeight = s.Key.FFoodWeight,
                              FUnitID = s.Key.FUnitID,
                              FEdibleAccumulation = s.Key.FMEALNUMBERCHECK,
                              FFoodCostPrice = s.Sum(p => Convert.ToDecimal(p["FRate"]) == 0 ? Convert.ToDecimal(p["FQty"]) * Convert.ToDecimal(p["FOrderPrice"]) : Convert.ToDecimal(p["FQty"]) * Convert.ToDecimal(p["FOrderPrice"])/ Convert.ToDecimal(p["FRate"])),
                          };

            // Profit rate is a percentage of the sale price, rounded to 2 places. For example,
            // sale 20 and cost 5 gives (20 − 5) × 100 / 20 = 75.00. A sale price of 0 gives 0,
            // which avoids a division by zero. A cost above the sale price gives a negative rate.
            var profitResults = from p in results
                           select new
                           {
                               FDeptID = p.FDeptID,
                               FFoodKindID = p.FFoodKindID,
                               FFoodID = p.FFoodID,
                               FFoodBOMID = p.FFoodBOMID,
                               FFoodSalePrice = p.FFoodSalePrice,
                               FFoodWeight = p.FFoodWeight,
                               FUnitID = p.FUnitID,
                               FEdibleAccumulation = p.FEdibleAccumulation,
                               FFoodCostPrice = p.FFoodCostPrice,
                               FProfitRate = p.FFoodSalePrice == 0 ? 0 : Math.Round((p.FFoodSalePrice - p.FFoodCostPrice) * 100 / p.FFoodSalePrice,2),
                           };
            
            // The highest profit rate comes first. This order carries over into the snapshot and
            // into every filtered view.
            var sortedResults = profitResults.OrderByDescending(p => p.FProfitRate );

            // The old rows are cleared first so the new rows replace them instead of being
            // appended.
            View.Model.DeleteEntryData("FEntity");
            var dyCollEntity = View.Model.GetEntityDataObject(View.Model.BusinessInfo.GetEntity("FEntity"));
            
            foreach (var item in sortedResults)
            {
                // A fresh object of the entity's own type is built for each row before it is added
                // to the grid's data collection.
                var row = new Kingdee.BOS.Orm.DataEntity.DynamicObject(View.Model.BusinessInfo.GetEntity("FEntity").DynamicObjectType);
                // The id fields are stored in the grid as objects returned by
                // CommonServiceHelper.GetDynamicObjectValue for each field key, not as raw ids.
                // FilterEntity relies on this when it reads Number and Name from FFoodID.
                row["FDeptID"] = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FDeptID", item.FDeptID.ToString(), View.BusinessInfo);
                row["FFoodKindID"] = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FFoodKindID", item.FFoodKindID.ToString(), View.BusinessInfo); ;
                row["FFoodID"] = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FFoodID", item.FFoodID.ToString(), View.BusinessInfo); ;
                row["FFoodBOMID"] = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FFoodBOMID", item.FFoodBOMID.ToString(), View.BusinessInfo); ;
                row["FFoodCostPrice"] = item.FFoodCostPrice;
                row["FFoodSalePrice"] = item.FFoodSalePrice;
                row["FProfitRate"] = item.FProfitRate;
                row["FFoodWeight"] = item.FFoodWeight;
                row["FUnitID"] = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FUnitID", item.FUnitID.ToString(), View.BusinessInfo); ;
                row["FEdibleAccumulation"] = item.FEdibleAccumulation;

                dyCollEntity.Add(row);

            }
            // UpdateView makes the rows added to the model show in the grid.
            View.UpdateView("FEntity");

        }

        private void Sort(Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection entityRows, string field, EntryGridFieldSortOrder sortOrder)
        {
            EntryGrid entry = View.GetControl<EntryGrid>("FEntity");
            List<KeyValuePair<string, EntryGridFieldSortOrder>> sortFieldField =
                new List<KeyValuePair<string, EntryGridFieldSortOrder>>();
            sortFieldField.Add(new KeyValuePair<string, EntryGridFieldSortOrder>(field, sortOrder));
            entry.SetSort(sortFieldField);

            //获取利润最大的那条数据索引、定为光标位置
            decimal maxProfitRate = entityRows.Max(p => Convert.ToDecimal(p["FProfitRate"]));
            var maxProfitRows = entityRows.Where(p => Convert.ToDecimal(p["FProfitRate"]) == maxProfitRate).FirstOrDefault();
            int index = entityRows.IndexOf(maxProfitRows);

            //将光标定位到利润最大的行
            View.SetEntityFocusRow("FEntity", index);
        }
        /// <summary>
        /// Rebuilds the grid from the snapshot, keeping only the rows whose food number or name
        /// contains the search text.
        /// </summary>
        private void FilterEntity(string search)
        {
            // With no snapshot rows the grid is not touched, so it keeps whatever it currently
            // shows.
            if(entityData == null || entityData.Count == 0)
            {
                return;
            }

            // The live rows are cleared before refilling. The snapshot is a separate copy and is
            // not affected.
            View.Model.DeleteEntryData("FEntity");
            var entity = View.Model.BusinessInfo.GetEntity("FEntity");
            var dyCollEntity = View.Model.GetEntityDataObject(entity);

            // Empty or whitespace-only text restores every snapshot row in its original profit
            // order.
            if (string.IsNullOrWhiteSpace(search))
            {
                foreach (var item in entityData)
                {
                    var row = NewRow(entity, item);
                    dyCollEntity.Add(row);
                }
            }
            else
            {
                foreach (var item in entityData)
                {
                    // FFoodID holds the referenced food object, as set in FillEntity. The match
                    // uses string.Contains, so it is case-sensitive and matches anywhere in the
                    // number or name. For example, "01" matches the number "F0102".
                    var foodInfo = item["FFoodID"] as Kingdee.BOS.Orm.DataEntity.DynamicObject;
                    if (foodInfo["Number"].ToString().Contains(search) || foodInfo["Name"].ToString().Contains(search))
                    {
                        var row = NewRow(entity, item);
                        dyCollEntity.Add(row);
                    }
                }
            }
            
            // Rows added to the model appear in the grid only after this refresh.
            View.UpdateView("FEntity");

        }

        /// <summary>
        /// Copies the ten displayed fields from a snapshot row into a new row. Because the snapshot
        /// objects are never placed into the live grid, the snapshot can be reused for later
        /// searches.
        /// </summary>
        private static Kingdee.BOS.Orm.DataEntity.DynamicObject NewRow(Kingdee.BOS.Core.Metadata.EntityElement.Entity entity, Kingdee.BOS.Orm.DataEntity.DynamicObject item)
        {
            var row = new Kingdee.BOS.Orm.DataEntity.DynamicObject(entity.DynamicObjectType);
            row["FDeptID"] = item["FDeptID"];
            row["FFoodKindID"] = item["FFoodKindID"];
            row["FFoodID"] = item["FFoodID"];
            row["FFoodBOMID"] = item["FFoodBOMID"];
            row["FFoodCostPrice"] = item["FFoodCostPrice"];
            row["FFoodSalePrice"] = item["FFoodSalePrice"];
            row["FProfitRate"] = item["FProfitRate"];
            row["FFoodWeight"] = item["FFoodWeight"];
            row["FUnitID"] = item["FUnitID"];
            row["FEDIBLEACCUMULATION"] = item["FEDIBLEACCUMULATION"];
            return row;
        }

        /// <summary>
        /// Returns one row per food and BOM material line, with quantity, latest purchase price and
        /// a unit conversion rate. The rows are built in four session tables, each step reading the
        /// ones before it. The tables are dropped before returning, whether or not the steps
        /// succeed.
        /// </summary>
        private Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection GetFoodInfo(Context ctx, Int64 orgId, string mealTimes)
        {
            //食品信息
            Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection listResult = null;
            //sql
            string sql = string.Empty;

            //单次食谱表体
            string tableName = string.Empty;
            //单次食谱辅单位
            string assistUnitField = string.Empty;
            {
                //赋值单次食谱表信息
                switch (mealTimes)
                {
                    // Each of the five mealTimes keys picks a recipe entry table and the name of
                    // that table's unit column. Any other key leaves tableName and assistUnitField
                    // empty.
                    case "5dae59baa39292":
                        tableName = "T_DE_CMMealTimesEntity";
                        assistUnitField = "FSingleUnitID";
                        break;
                    case "5dae5a0ea39294":
                        tableName = "T_DE_CMMealTimesLunEntity";
                        assistUnitField = "FLUSINGLEUNITID";
                        break;
                    case "5dae5a2aa39296":
                        tableName = "T_DE_CMMealTimesTalnovelEntity";
                        assistUnitField = "FDINSINGLEUNITID";
                        break;
                    case "5dae5a6ba39298":
                        tableName = "T_DE_CMMealTimesYxOEntity";
                        assistUnitField = "FYXOSINGLEUNITID";
                        break;
                    case "5dae5a84a3929a":
                        tableName = "T_DE_CMMealTimesYxTEntity";
                        assistUnitField = "FYXTSINGLEUNITID";
                        break;
                }
            }

            //当前日期
            DateTime date = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx);

            // The four session tables are created inside this scope. The names returned by
            // CreateSessionTemplateTable are the ones used in every statement and in the drops
            // below.
            using (SessionScope scope = new SessionScope())
            {
                // Column layouts of the session tables. The fourth matches the third plus FRate,
                // because the step that fills it copies the third table's columns and adds the
                // computed rate.
                string unitTableDefinition = "(FUNITID INT,FBaseUnitID INT)";
                string materialPriceTableDefinition = "(FMASTERID INT,FUnitID INT,FPRICE DECIMAL(23,10))";
                //分组计算成本
                string foodInfoTableDefinition = "(FDeptID INT,FFoodKindID INT,FFoodID INT,FFOODBOMID INT,FPRICE DECIMAL(23,10),FFoodWeight DECIMAL(23,10),FUnitID INT,FMEALNUMBERCHECK char(1),\r\n                    FMASTERID INT,FSrcUnitID INT,FSrcBaseUnitID INT,FQty DECIMAL(23,10),FOrderPrice DECIMAL(23,10),FDesUnitID INT,FDesBaseUnitID INT)";
                //分组计算利润
                string foodInfoAllTableDefinition = "(FDeptID INT,FFoodKindID INT,FFoodID INT,FFOODBOMID INT,FPRICE DECIMAL(23,10),FFoodWeight DECIMAL(23,10),FUnitID INT,FMEALNUMBERCHECK char(1),\r\n                    FMASTERID INT,FSrcUnitID INT,FSrcBaseUnitID INT,FQty DECIMAL(23,10),FOrderPrice DECIMAL(23,10),FDesUnitID INT,FDesBaseUnitID INT, FRate DECIMAL(23,10))";

                // Creation order matters only for the drops. All four names must exist before the
                // finally block runs.
                string unitTable = DBUtils.CreateSessionTemplateTable(ctx, "TM_MealUnit", unitTableDefinition);
                string materialPriceTable = DBUtils.CreateSessionTemplateTable(ctx, "TM_MealMaterialPrice", materialPriceTableDefinition);
                string foodInfoTable = DBUtils.CreateSessionTemplateTable(ctx, "TM_MealFoodInfo", foodInfoTableDefinition);
                string foodInfoAllTable = DBUtils.CreateSessionTemplateTable(ctx, "TM_MealFoodInfoAll", foodInfoAllTableDefinition);
                // The finally block drops all four tables even when a statement throws, and the
                // exception still reaches the caller.
                try
                {
                    try
                    {
                        // First statement: each unit is paired with the base unit of its unit
                        // group, giving unit → base unit lookups. Second statement: for each
                        // material master, the purchase price comes from price-list entries whose
                        // list was created by or issued to orgId and has not expired by today.
                        // Only entries from the list with the latest effective date are kept. The
                        // tax-inclusive price is used when the list's FISINCLUDEDTAX is '1'.
                        sql = string.Format(@"insert into {0} SELECT b.FUNITID,a.FUNITID FBaseUnitID FROM T_BD_UNIT a 
                        inner join T_BD_UNIT b on a.FUNITGROUPID=b.FUNITGROUPID WHERE a.FDOCUMENTSTATUS = 'C' and a.FFORBIDSTATUS = 'A' and a.FISBASEUNIT = 1;
                        insert into {1} select ml.FMASTERID,b.FUNITID,case when a.FISINCLUDEDTAX = '1' then b.FTAXPRICE else b.FPRICE end as FPrice 
	                    from t_PUR_PriceList a inner join T_PUR_PRICELISTENTRY b on a.FID=b.FID 
	                    inner join T_BD_MATERIAL ml on b.FMATERIALID=ml.FMATERIALID  and ml.FDocumentStatus = 'C' and ml.FForbidStatus = 'A' 
	                    inner join 
	                    (
		                    select ml.FMASTERID,MAX(a.FEffectiveDate) FEffectiveDate from t_PUR_PriceList a inner join T_PUR_PRICELISTENTRY b on a.FID=b.FID
                            inner join T_BD_MATERIAL ml on b.FMATERIALID=ml.FMATERIALID
		                    where a.FDOCUMENTSTATUS = 'C' and a.FFORBIDSTATUS = 'A' and (a.FCREATEORGID = {3} or Exists(select 1 from T_PUR_PRICELIST_ISSUE d
                            where d.FID=a.FID and d.FISSUEORGID = {3})) and a.FEXPIRYDATE >= '{2}'
		                    group by ml.FMASTERID		
	                    ) c on a.FEFFECTIVEDATE=c.FEffectiveDate and ml.FMASTERID=c.FMASTERID
	                    where a.FDOCUMENTSTATUS = 'C' and a.FFORBIDSTATUS = 'A' and (a.FCREATEORGID = {3} or Exists(select 1 from T_PUR_PRICELIST_ISSUE d
                        where d.FID=a.FID and d.FISSUEORGID = {3})) and a.FEXPIRYDATE >= '{2}'", unitTable, materialPriceTable, date.ToString("yyyy-MM-dd"), orgId);
                        // The indexes are created only after the rows are inserted, and they serve
                        // the joins in the next statements.
                        DBUtils.Execute(ctx, sql);

                        //插入索引
                        string unitAndPriceIndexSql = string.Format("CREATE INDEX idx_{0}_FUnitID ON {0} (FUNITID);" +
                        "CREATE INDEX idx_{1}_FMASTERID ON {1} (FMASTERID);" +
                        "CREATE INDEX idx_{1}_FUNITID ON {1} (FUNITID);",
                        unitTable, materialPriceTable);
                        //创建索引
                        DBUtils.CreateSessionTemplateTableIndex(ctx, unitAndPriceIndexSql);

                        // One row for each BOM material line of each recipe entry whose indicators
                        // document belongs to orgId, limited to material lines with FORDERGOODS =
                        // '1'. The left joins keep lines with no price: their order price, price
                        // unit and price base unit become 0. The recipe's unit column comes from
                        // assistUnitField.
                        sql = string.Format(@"insert into {0} select a.FDEPT,c.KINDNO,a.FOODID,a.FFOODBOMID,a.FPRICE,a.FSINGLEAMT,a.{1} FUnitID,a.FMEALNUMBERCHECK,
                    ml.FMASTERID,d.FUnitID FSrcUnitID,us.FBaseUnitID,d.FQty,isnull(f.FPrice,0),isnull(f.FUNITID,0), isnull(ud.FBaseUnitID,0) 
                    from {2} a 
                    inner join T_DE_CMIndicators b on a.FID=b.FID 
                    inner join POS_FoodDEF c on a.FOODID = c.FOODID  and c.FDocumentStatus = 'C' and c.FForbidStatus = 'A'
                    inner join t_TALNOVEL_MaterialList d on a.FFOODBOMID=d.FID and d.FORDERGOODS='1'
                    inner join POS_FoodMaterialDef e on d.FID=e.FID and e.FDocumentStatus = 'C' and e.FForbidStatus = 'A'
                    inner join T_BD_MATERIAL ml on d.FMATERIALID=ml.FMATERIALID  and ml.FDocumentStatus = 'C' and ml.FForbidStatus = 'A' 
                    left join {3} f on ml.FMASTERID=f.FMASTERID
                    left join {4} us on d.FUNITID=us.FUNITID  
                    left join {4} ud on f.FUNITID=ud.FUNITID
                    where b.FDocumentStatus = 'C' and b.FForbidStatus = 'A' and b.FUseOrgId={5}", foodInfoTable, assistUnitField, tableName, materialPriceTable, unitTable, orgId);
                        // The indexes match the join keys used when computing FRate and when
                        // joining back in the final select.
                        DBUtils.Execute(ctx, sql);

                        //插入索引
                        string foodInfoIndexSql = string.Format("CREATE INDEX idx_{0}_1 ON {0} (FDeptID,FFoodKindID,FFoodID,FFOODBOMID,FMASTERID);" +
                            "CREATE INDEX idx_{0}_2 ON {0} (FSrcUnitID,FDesUnitID,FMASTERID);" +
                            "CREATE INDEX idx_{0}_3 ON {0} (FSrcBaseUnitID,FDesBaseUnitID,FMASTERID);", foodInfoTable);
                        //创建索引
                        DBUtils.CreateSessionTemplateTableIndex(ctx, foodInfoIndexSql);

                        // FRate converts a quantity in the BOM line unit (FSrcUnitID) to the
                        // price-list unit (FDesUnitID). The first branch uses a direct conversion
                        // row. The next two go through the base units: the base-unit rate, in
                        // either stored direction, is multiplied by source → source-base and
                        // divided by destination → destination-base. The last branch pairs
                        // material-specific conversions that share a destination unit. Branches
                        // may overlap, so the outer group keeps the largest FRate for each line.
                        sql = string.Format(@"/*dialect*/ insert into {1}
                        select FDeptID,FFoodKindID,FFoodID,FFOODBOMID,FPRICE,FFoodWeight,FUnitID,FMEALNUMBERCHECK,FMASTERID,FSrcUnitID,FSrcBaseUnitID,FQty,FOrderPrice,FDesUnitID,FDesBaseUnitID,max(FRate) FRate from (
                        select a.FDeptID,a.FFoodKindID,a.FFoodID,a.FFOODBOMID,a.FPRICE,a.FFoodWeight,a.FUnitID,a.FMEALNUMBERCHECK,a.FMASTERID,a.FSrcUnitID,a.FSrcBaseUnitID,a.FQty,a.FOrderPrice,a.FDesUnitID,a.FDesBaseUnitID,
                        isnull(b.FConvertDenominator,0)/isnull(b.FConvertNumerator,1) FRate from {0} a left join T_BD_UNITCONVERTRATE b on a.FSrcUnitID=b.FCurrentUnitid and a.FDesUnitID=b.FDestUnitId " +
"and (b.FMATERIALID = 0 OR b.FMATERIALID=a.FMASTERID) " +
"where b.FUNITCONVERTRATEID > 0 " +
@"union all
                        select a.FDeptID,a.FFoodKindID,a.FFoodID,a.FFOODBOMID,a.FPRICE,a.FFoodWeight,a.FUnitID,a.FMEALNUMBERCHECK,a.FMASTERID,a.FSrcUnitID,a.FSrcBaseUnitID,a.FQty,a.FOrderPrice,a.FDesUnitID,a.FDesBaseUnitID,
                        (isnull(b.FConvertDenominator,0)/isnull(b.FConvertNumerator,1))*(isnull(c.FConvertDenominator,0)/isnull(c.FConvertNumerator,1))/(isnull(d.FConvertDenominator,0)/isnull(d.FConvertNumerator,1)) FRate from {0} a 
                        left join T_BD_UNITCONVERTRATE b on a.FSrcBaseUnitID=b.FCurrentUnitid and a.FDesBaseUnitID=b.FDestUnitId " +
"and (b.FMATERIALID = 0 OR b.FMATERIALID=a.FMASTERID)" +
@"left join T_BD_UNITCONVERTRATE c on a.FSrcUnitID=c.FCurrentUnitid and a.FSrcBaseUnitID=c.FDestUnitId " +
"and (c.FMATERIALID = 0 OR c.FMATERIALID=a.FMASTERID)" +
@"left join T_BD_UNITCONVERTRATE d on a.FDesUnitID=d.FCurrentUnitid and a.FDesBaseUnitID=d.FDestUnitId            " +
"and (d.FMATERIALID = 0 OR d.FMATERIALID=a.FMASTERID) " +
"where b.FUNITCONVERTRATEID > 0 " +
@"union all
                        select a.FDeptID,a.FFoodKindID,a.FFoodID,a.FFOODBOMID,a.FPRICE,a.FFoodWeight,a.FUnitID,a.FMEALNUMBERCHECK,a.FMASTERID,a.FSrcUnitID,a.FSrcBaseUnitID,a.FQty,a.FOrderPrice,a.FDesUnitID,a.FDesBaseUnitID,
                        (isnull(b.FConvertNumerator,0)/isnull(b.FConvertDenominator,1))*(isnull(c.FConvertDenominator,0)/isnull(c.FConvertNumerator,1))/(isnull(d.FConvertDenominator,0)/isnull(d.FConvertNumerator,1)) FRate from {0} a " +
@"left join T_BD_UNITCONVERTRATE b on a.FSrcBaseUnitID=b.FDestUnitId and a.FDesBaseUnitID=b.FCurrentUnitid " +
"and (b.FMATERIALID = 0 OR b.FMATERIALID=a.FMASTERID)" +
@"left join T_BD_UNITCONVERTRATE c on a.FSrcUnitID=c.FCurrentUnitid and a.FSrcBaseUnitID=c.FDestUnitId " +
"and (c.FMATERIALID = 0 OR c.FMATERIALID=a.FMASTERID)" +
@"left join T_BD_UNITCONVERTRATE d on a.FDesUnitID=d.FCurrentUnitid and a.FDesBaseUnitID=d.FDestUnitId " +
"and (d.FMATERIALID = 0 OR d.FMATERIALID=a.FMASTERID) " +
"where b.FUNITCONVERTRATEID > 0 " +
@"union all
                        select a.FDeptID,a.FFoodKindID,a.FFoodID,a.FFOODBOMID,a.FPRICE,a.FFoodWeight,a.FUnitID,a.FMEALNUMBERCHECK,a.FMASTERID,a.FSrcUnitID,a.FSrcBaseUnitID,a.FQty,a.FOrderPrice,a.FDesUnitID,a.FDesBaseUnitID,
                        (isnull(b.FConvertDenominator,0)/isnull(b.FConvertNumerator,1))*(isnull(c.FConvertDenominator,0)/isnull(c.FConvertNumerator,1))/(isnull(d.FConvertDenominator,0)/isnull(d.FConvertNumerator,1)) FRate
                        from #TM_MealFoodInfo a 
                        left join (
                        select a.FUNITCONVERTRATEID,a.FMASTERID,a.FSrcUnitId FCurrentUnitid,b.FSrcUnitId FDestUnitId,a.FRate FConvertDenominator,b.FRate FConvertNumerator from (
                        select b.FUNITCONVERTRATEID,b.FMASTERID,b.FCurrentUnitid FSrcUnitId,b.FDestUnitId FDestUnitId,isnull(b.FConvertDenominator,0)/isnull(b.FConvertNumerator,1) FRate 
                        from #TM_MealFoodInfo a inner join T_BD_UNITCONVERTRATE b on a.FSrcBaseUnitID=b.FCurrentUnitid and a.FMASTERID=b.FMASTERID where b.FFormID='BD_MATERIALUNITCONVERT'
                        union all
                        select b.FUNITCONVERTRATEID,b.FMASTERID,b.FDestUnitId FSrcUnitId,b.FCurrentUnitid FDestUnitId,isnull(b.FConvertNumerator,0)/isnull(b.FConvertDenominator,1) FRate 
                        from #TM_MealFoodInfo a inner join T_BD_UNITCONVERTRATE b on a.FSrcBaseUnitID=b.FDestUnitId and a.FMASTERID=b.FMASTERID where b.FFormID='BD_MATERIALUNITCONVERT'
                        ) a
                        inner join (
                        select b.FUNITCONVERTRATEID,b.FMASTERID,b.FCurrentUnitid FSrcUnitId,b.FDestUnitId FDestUnitId,isnull(b.FConvertDenominator,0)/isnull(b.FConvertNumerator,1) FRate 
                        from #TM_MealFoodInfo a inner join T_BD_UNITCONVERTRATE b on a.FDesBaseUnitID=b.FCurrentUnitid and a.FMASTERID=b.FMASTERID where b.FFormID='BD_MATERIALUNITCONVERT'
                        union all
                        select b.FUNITCONVERTRATEID,b.FMASTERID,b.FDestUnitId FSrcUnitId,b.FCurrentUnitid FDestUnitId,isnull(b.FConvertNumerator,0)/isnull(b.FConvertDenominator,1) FRate 
                        from #TM_MealFoodInfo a inner join T_BD_UNITCONVERTRATE b on a.FDesBaseUnitID=b.FDestUnitId and a.FMASTERID=b.FMASTERID where b.FFormID='BD_MATERIALUNITCONVERT'
                        ) b on a.FSrcUnitId<>b.FSrcUnitId and a.FDestUnitId=b.FDestUnitId
                        group by a.FUNITCONVERTRATEID,a.FMASTERID,a.FSrcUnitId,b.FSrcUnitId,a.FRate,b.FRate
                        ) b on a.FSrcBaseUnitID=b.FCurrentUnitid and a.FDesBaseUnitID=b.FDestUnitId " +
"and (b.FMASTERID = 0 OR b.FMASTERID=a.FMASTERID) " +
@"left join T_BD_UNITCONVERTRATE c on a.FSrcUnitID=c.FCurrentUnitid and a.FSrcBaseUnitID=c.FDestUnitId " +
"and (c.FMASTERID = 0 OR c.FMASTERID=a.FMASTERID) " +
@"left join T_BD_UNITCONVERTRATE d on a.FDesUnitID=d.FCurrentUnitid and a.FDesBaseUnitID=d.FDestUnitId            " +
"and (d.FMASTERID = 0 OR d.FMASTERID=a.FMASTERID) " +
"where b.FUNITCONVERTRATEID > 0 " +
@") a group by FDeptID,FFoodKindID,FFoodID,FFOODBOMID,FPRICE,FFoodWeight,FUnitID,FMEALNUMBERCHECK,FMASTERID,FSrcUnitID,FSrcBaseUnitID,FQty,FOrderPrice,FDesUnitID,FDesBaseUnitID", foodInfoTable, foodInfoAllTable);
                        // The index covers the five columns the final select joins on.
                        DBUtils.Execute(ctx, sql);
                        //插入索引
                        string foodInfoAllIndexSql = string.Format("CREATE INDEX idx_{0}_1 ON {0} (FDeptID,FFoodKindID,FFoodID,FFOODBOMID,FMASTERID)", foodInfoAllTable);
                        //创建索引
                        DBUtils.CreateSessionTemplateTableIndex(ctx, foodInfoAllIndexSql);

                        //获取数据
                        sql = string.Format(@"/*dialect*/ select a.FDeptID,a.FFoodKindID,a.FFoodID,a.FFOODBOMID,a.FPRICE,a.FFoodWeight,a.FUnitID,a.FMEALNUMBERCHECK,a.FMASTERID,a.FSrcUnitID,a.FSrcBaseUnitID,a.FQty,a.FOrderPrice,a.FDesUnitID,a.FDesBaseUnitID,isnull(b.FRate,0) FRate from {0} a 
                        left join {1} b on a.FDeptID=b.FDeptID and a.FFoodKindID=b.FFoodKindID and a.FFoodID=b.FFoodID and a.FFOODBOMID=b.FFOODBOMID and a.FMASTERID=b.FMASTERID ", foodInfoTable, foodInfoAllTable);

                        // The left join keeps lines that found no conversion, and isnull turns
                        // their FRate into 0. FillEntity treats 0 as "use quantity × price
                        // unconverted".
                        listResult = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text);

                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                finally
                {
                    // Each session table is dropped by the name returned when it was created.
                    DBUtils.DropSessionTemplateTable(ctx, unitTable);
                    DBUtils.DropSessionTemplateTable(ctx, materialPriceTable);
                    DBUtils.DropSessionTemplateTable(ctx, foodInfoTable);
                    DBUtils.DropSessionTemplateTable(ctx, foodInfoAllTable);
                }
            }


            // Null is returned only if the query never ran. Otherwise this is the collection from
            // ExecuteDynamicObject.
            return listResult;
        }

        private decimal GetFoodCost(Context ctx, Int64 orgId, Int64 bomId)
        {
            //成本
            decimal foodCost = 0;

            string sql = string.Format(@"select a.FMaterialID,a.FUnitID,a.FQty from t_TALNOVEL_MaterialList a inner join POS_FoodMaterialDef b on a.FID=b.FID 
                where b.FDocumentStatus = 'C' and b.FForbidStatus = 'A' and a.FID={0}", bomId);
            Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection bomMtrlColl = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text);

            if (bomMtrlColl != null && bomMtrlColl.Count > 0)
            {
                foodCost = bomMtrlColl.Sum(
                    p => CateringMealServiceHelper.GetPrice(ctx, orgId, Convert.ToInt64(p["FMaterialID"]), Convert.ToInt64(p["FUnitID"])) * Convert.ToDecimal(p["FQty"]));
            }

            return foodCost;
        }
        /// <summary>
        /// Collects the live grid rows whose FCheck is true, in grid order. These are the row
        /// objects themselves, not copies.
        /// </summary>
        private List<Kingdee.BOS.Orm.DataEntity.DynamicObject> GetlistData()
        {
            List<Kingdee.BOS.Orm.DataEntity.DynamicObject> listData = new List<Kingdee.BOS.Orm.DataEntity.DynamicObject>();
            var entity = View.Model.BusinessInfo.GetEntity("FEntity");
            var dyCollEntity = View.Model.GetEntityDataObject(entity);
            foreach (var item in dyCollEntity)
            {
                // Convert.ToBoolean is used so that the stored check value is read as a bool
                // whatever boxed type it arrives in.
                if (Convert.ToBoolean(item["FCheck"]))
                {
                    listData.Add(item);
                }
            }
            // The list is empty when no row is checked, and the parent still receives it.
            return listData;
        }
    }
}
