/*
 * Drives an estimated dish-sales plan bill and its list. When a new bill is created, default
 * currency and exchange settings and today's date are filled in. Edits to the dish grid keep each
 * row's organization, department, cost and margin in step: an inserted or split row copies header
 * values, a changed estimated quantity reprices that row from the default recipe cost, and several
 * dishes picked at once are spread over consecutive rows. Each save rebuilds a per-department
 * summary with margins and sets an overall margin label. Both the bill and the list stop
 * unapproval when F_JALMEREN_Combo is "1".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DependencyRules;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.SCM.Business;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 预估食品销量方案
    /// </summary>
    [Description("预估食品销量方案单据插件")]
    public class EsimateFoodSalePlanEdit : AbstractCYBillPlugIn
    {
        #region 窗体显示前
        /// <summary>
        /// 窗体显示前
        /// </summary>
        public override void AfterCreateModelData(EventArgs e)
        {
            // Runs only for a brand-new bill; a bill created by copying is not given defaults
            // here.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW
               && this.View.OpenParameter.CreateFrom != CreateFrom.CopyAdd)
            {
                SetDefault();
            }
        }
        #endregion

        #region 新增时默认填充数据
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            // ToShortDateString follows the current culture's short date pattern, so the value
            // written to FDate is a culture-formatted string.
            DateTime now = DateTime.Now;
            this.View.Model.SetValue("FDate", now.ToShortDateString());
        }
        #endregion

        #region 拆分行/插入行后，往分录表体填充组织主键及部门信息
        /// <summary>
        /// 拆分行/插入行后，往分录表体填充组织主键及部门信息
        /// </summary>
        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
            // Splitting and inserting both fall through to the same handling.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBSPLITNEWENTRY"://拆分行
                case "TBINSERTENTRY"://插入行
                    // Assumes the header FOrgId is set; its id is copied to whichever entry row is
                    // current after the toolbar action.
                    long FEntityOrganization = Convert.ToInt64((this.View.Model.GetValue("FOrgId") as DynamicObject)["id"]);
                    int rowIndex = this.View.Model.GetEntryCurrentRowIndex("FEstimateFoodSalePlanEntry");
                    this.View.Model.SetValue("FEntityOrganization", FEntityOrganization, rowIndex);
                    // The department is copied only when the header has one; otherwise the row's
                    // department is left as it was.
                    if (this.View.Model.GetValue("FRequireDeptId") != null)
                    {
                        long FEntityDepartment = Convert.ToInt64((this.View.Model.GetValue("FRequireDeptId") as DynamicObject)["id"]);
                        this.View.Model.SetValue("FEntityDepartment", FEntityDepartment, rowIndex);
                    }
                    // After refreshing the grid, the current row and focus are set again so the
                    // user stays on the row just filled.
                    this.View.UpdateView("FEstimateFoodSalePlanEntry");
                    this.Model.SetEntryCurrentRowIndex("FEstimateFoodSalePlanEntry", rowIndex);
                    this.View.SetEntityFocusRow("FEstimateFoodSalePlanEntry", rowIndex);
                    break;
            }
        }
        #endregion

        #region 数据样式变更
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                #region 点菜数量
                case "FESTIMATESALEQTY":
                    // Only a change to the estimated quantity triggers a reprice, and only for the
                    // edited row.
                    SetCostAndProfitRate(e.Row);
                    break;
                #endregion
            }
        }
        #endregion

        #region 工具栏按钮点击事件
        /// <summary>
        /// 工具栏按钮点击事件
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Unapproving a bill whose F_JALMEREN_Combo is "1" is cancelled before the base handler
            // runs, so the operation never starts.
            if (e.BarItemKey.ToUpperInvariant() == "TBREJECT"
                && this.View.Model.GetValue("F_JALMEREN_Combo") != null
                && this.View.Model.GetValue("F_JALMEREN_Combo").ToString() == "1")
            {
                this.View.ShowMessage("该单据为酒席订单，不允许反审核！", MessageBoxType.Advise);
                e.Cancel = true;
                return;
            }
            base.BarItemClick(e);
        }
        #endregion

        #region 当基础资料控件选择后重新设置控件分录列
        /// <summary>
        /// 当基础资料控件选择后重新设置控件分录列
        /// </summary>
        public override void AfterF7Select(AfterF7SelectEventArgs e)
        {
            base.AfterF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                // Only the dish field is handled.
                case "FFOODID":
                    int curIndex;
                    int index;
                    // A single pick is left to the platform's normal assignment; only a multi-pick
                    // is spread over rows.
                    if (e.SelectRows.Count > 1)
                    {
                        curIndex = this.View.Model.GetEntryCurrentRowIndex("FEstimateFoodSalePlanEntry");
                        index = curIndex;
                        try
                        {
                            // index is passed by reference so the batch can move through the rows
                            // it fills.
                            DoMaterialLookUpSetValueBatch(e.FieldKey, ref index, e.SelectRows);
                        }
                        finally
                        {
                            // Runs even if the batch throws, so the event is always cancelled and
                            // the grid is refreshed and refocused.
                            e.Cancel = true;
                            // The current row is read again because the batch moved it.
                            curIndex = this.View.Model.GetEntryCurrentRowIndex("FEstimateFoodSalePlanEntry");
                            this.View.UpdateView("FEstimateFoodSalePlanEntry");
                            this.Model.SetEntryCurrentRowIndex("FEstimateFoodSalePlanEntry", curIndex);
                            this.View.SetEntityFocusRow("FEstimateFoodSalePlanEntry", curIndex);
                        }
                    }
                    break;
            }
        }
        #endregion

        #region 数据保存前，填充分录汇总表
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            // The summary is rebuilt on every save, so it always reflects the rows being saved.
            FillSumEntity();
        }
        #endregion

        #region 从基础资料列表中选择多条时，重新弄分录列表
        /// <summary>
        /// 从基础资料列表中选择多条时，重新弄分录列表
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="rowIndex">当前的行索引</param>
        /// <param name="selectRows"></param>
        private void DoMaterialLookUpSetValueBatch(string fieldKey, ref int rowIndex, ListSelectedRowCollection selectRows)
        {
            // All picked keys are loaded in one call as full objects of the lookup's referenced
            // form type.
            var pkvalues = selectRows.Select(p => p.PrimaryKeyValue);
            var refField = GetLookupField(fieldKey);
            var fieldApp = View.LayoutInfo.GetFieldAppearance(fieldKey);
            var objs = BusinessDataServiceHelper.Load(base.Context, pkvalues.ToArray(), refField.RefFormDynamicObjectType);
            // Captured once and not updated while rows are inserted or appended below.
            int entryRowCount = this.View.Model.GetEntryRowCount(fieldApp.EntityKey);
            // Assumes the starting row has an organization; that organization is used for every
            // department lookup below.
            long iOrgid = Convert.ToInt64((this.View.Model.GetValue("FEntityOrganization", rowIndex) as DynamicObject)["id"]);
            DynamicObject department = this.View.Model.GetValue("FEntityDepartment", rowIndex) as DynamicObject;
            // Notes whether the starting row already held a department or a dish, which decides
            // whether a surplus row is deleted later.
            bool startFilled = department != null || this.View.Model.GetValue("FFOODID", rowIndex) is DynamicObject;

            // Dependency rules are suspended while many values are written and resumed after the
            // loop.
            this.View.RuleContainer.Suspend();
            for (int i = 0; i < objs.Length; i++)
            {
                // An occupied row gets a new row inserted at its position, so existing data is not
                // overwritten. A row index past the known count gets a row appended. Otherwise the
                // empty row is reused.
                if (this.View.Model.GetValue("FEntityDepartment", rowIndex) is DynamicObject || this.View.Model.GetValue("FFOODID", rowIndex) is DynamicObject)
                {
                    this.View.Model.InsertEntryRow(fieldApp.EntityKey, rowIndex);
                }
                else if ((rowIndex + 1) > entryRowCount)
                {
                    this.Model.CreateNewEntryRow(fieldApp.EntityKey);
                }
                this.Model.SetEntryCurrentRowIndex(fieldApp.EntityKey, rowIndex);
                this.View.SetEntityFocusRow(fieldApp.EntityKey, rowIndex);
                // Each dish is written and then the field update service is invoked, just as for a
                // single manual pick.
                this.Model.SetValue(fieldApp.Key, objs[i], rowIndex);
                this.View.InvokeFieldUpdateService(fieldApp.Key, rowIndex);
                rowIndex++;
            }
            this.View.RuleContainer.Resume(new BOSActionExecuteContext(this.View));

            // After the loop, rowIndex is one past the last filled row. When the starting row held
            // a department or a dish, the inserts pushed it there, and it is deleted before walking
            // back. Example: starting at row 2 with 3 picks fills rows 2, 3 and 4, and row 5 is
            // deleted.
            if (startFilled)
            {
                this.View.Model.DeleteEntryRow(fieldApp.EntityKey, rowIndex);
            }
            // Walks back from the last filled row over exactly as many rows as dishes were picked.
            rowIndex = rowIndex - 1;
            long departmentId = 0;
            for (int i = 0; i < objs.Length; i++)
            {
                // Rows that already have a department keep it.
                if (!(this.View.Model.GetValue("FEntityDepartment", rowIndex) is DynamicObject))
                {
                    // department is the starting row's FEntityDepartment, read before the loop, so
                    // every new row without a department gets that same value.
                    if (department != null)//单据头带出的部门不为空，则直接回写
                    {
                        departmentId = Convert.ToInt64(department["id"]);
                        this.Model.SetValue("FEntityDepartment", departmentId, rowIndex);
                    }
                    else//根据菜品的出品部门带出
                    {
                        // Assumes the row holds a dish, which the forward loop just set.
                        long foodid = Convert.ToInt64((this.View.Model.GetValue("FFoodId", rowIndex) as DynamicObject)["id"]);

                        // Finds the department of the dish's kind. Only dish records with forbid
                        // status 'A' and document status 'C' count, and the kind must belong to
                        // the row organization.
                        string sql = @"SELECT DISTINCT PFK.DEPTID FROM POS_FOODKIND PFK  INNER JOIN POS_FOODDEF PFD ON PFD.KINDNO = PFK.FID AND PFD.FFORBIDSTATUS = 'A' AND PFD.FDOCUMENTSTATUS = 'C' AND PFD.FOODID = @FoodId WHERE  PFK.FUSEORGID = @OrgId ";

                        // The 0 argument is the value returned when no row matches, so a dish with
                        // no kind department gets department id 0.
                        departmentId = DBUtils.ExecuteScalar<int>(this.Context, sql, 0,
                            new SqlParam("@FoodId", KDDbType.Int64, foodid),
                            new SqlParam("@OrgId", KDDbType.Int64, iOrgid));
                        this.Model.SetValue("FEntityDepartment", departmentId, rowIndex);
                    }
                }
                rowIndex = rowIndex - 1;
            }
        }
        #endregion

        #region 新增时默认填充初值
        /// <summary>
        /// 新增时默认填充初值
        /// </summary>
        private void SetDefault()
        {
            // Passes the header keys for organization, exchange type, base currency and currency
            // to the shared helper, which fills their defaults.
            GetLocalCurrencyArgs getLocalCurrencyArgs = new GetLocalCurrencyArgs("1", "FOrgId", "FExchangeTypeId", "FCurrencyIdBase", "FCurrencyId", "", "");
            SCMCommon.SetDefCurrencyAndExchangeType(this, getLocalCurrencyArgs);
        }
        #endregion

        #region 获取FILookup类型的字段
        /// <summary>
        /// 获取FILookup类型的字段
        /// </summary>
        /// <param name="key">字段标识</param>
        /// <returns>FILookup类型的字段</returns>
        private ILookUpField GetLookupField(string key)
        {
            ILookUpField lookupField = null;
            FieldAppearance fieldApp = View.LayoutInfo.GetFieldAppearance(key);
            // A proxy appearance wraps the real control field, so the lookup is taken from that
            // field. Otherwise it comes from the business info. The result is null when the field
            // is not a lookup.
            if (fieldApp is ProxyFieldAppearance)
            {
                lookupField = ((ProxyFieldAppearance)fieldApp).ControlFieldAppearance.Field as ILookUpField;
            }
            else
            {
                lookupField = View.BusinessInfo.GetField(key) as ILookUpField;
            }
            return lookupField;
        }
        #endregion

        #region 根据菜品点菜数量、菜品售价带出食品成本、毛利率
        /// <summary>
        /// 根据菜品点菜销售数量、菜品金额统计食品成本、毛利率
        /// </summary>
        /// <param name="row"></param>
        private void SetCostAndProfitRate(int row)
        {
            DynamicObject dyFood = this.View.Model.GetValue("FFOODID", row) as DynamicObject;
            // Without a dish there is nothing to price, so the row is left unchanged.
            if (dyFood == null)
            {
                return;
            }
            // Empty quantities are treated as 0.
            decimal FEstimateSaleQTY = this.View.Model.GetValue("FEstimateSaleQTY", row) == null ? 0 : Convert.ToDecimal(this.View.Model.GetValue("FEstimateSaleQTY", row));
            decimal FEstimateSaleAMT = 0;
            decimal FHistorySaleQTY = this.View.Model.GetValue("FHistorySaleQTY", row) == null ? 0 : Convert.ToDecimal(this.View.Model.GetValue("FHistorySaleQTY", row));
            decimal FHistorySaleAMT = 0;
            // With no sales history, the amount is quantity times the dish's FPrice, e.g. 10 × 25
            // = 250.
            if (FHistorySaleQTY == 0)
            {
                FEstimateSaleAMT = FEstimateSaleQTY * (dyFood["FPrice"] == null ? 0 : Convert.ToDecimal(dyFood["FPrice"]));
            }
            else
            {
                FHistorySaleAMT = this.View.Model.GetValue("FHistorySaleAMT", row) == null ? 0 : Convert.ToDecimal(this.View.Model.GetValue("FHistorySaleAMT", row));
                // With history, the historical amount is scaled by the quantity ratio: 20 sold for
                // 400 and 10 estimated gives 400 × 10 / 20 = 200. A zero historical amount gives
                // 0.
                FEstimateSaleAMT = FHistorySaleAMT == 0 ? 0 : ((FHistorySaleAMT * FEstimateSaleQTY) / FHistorySaleQTY);
            }

            if (dyFood == null && dyFood["Id"] == null)
            {
                return;
            }
            long FFoodId = Convert.ToInt64(dyFood["Id"]);
            // Takes the unit cost from the dish's default recipe record with document status 'C'
            // and forbid status 'A'; a null cost reads as 0.
            string sqlCost = @"SELECT a.FFOODID,ISNULL(FFOODCOST,0) AS FFOODCOST FROM POS_FoodMaterialDef a
                         WHERE a.FFOODID = @FoodId and a.FDocumentStatus = 'C' and a.FForbidStatus = 'A' AND a.FISDEFAULT='1'";

            DynamicObjectCollection dyCostPrice = DBUtils.ExecuteDynamicObject(this.Context, sqlCost, null, null, CommandType.Text,
                new SqlParam("@FoodId", KDDbType.Int64, FFoodId));
            // When the dish has no such record, the cost and margin fields keep their previous
            // values.
            if (dyCostPrice == null || dyCostPrice.Count == 0)
            {
                return;
            }
            // Cost is quantity times the first returned unit cost, e.g. 10 × 12 = 120.
            decimal dFoodCost = FEstimateSaleQTY * Convert.ToDecimal(dyCostPrice[0]["FFOODCOST"]);
            // Margin as a percentage of the amount: (200 − 120) × 100 / 200 = 40. A zero amount
            // gives 0 instead of dividing.
            decimal FFoodProfitRate = FEstimateSaleAMT == 0 ? 0 : ((FEstimateSaleAMT - dFoodCost) * 100) / FEstimateSaleAMT;
            //更新回单据
            this.View.Model.SetValue("FFoodCostAmounts", dFoodCost, row);
            // Stored as text rounded to two decimals, e.g. "40.00".
            this.View.Model.SetValue("FFoodProfitRate", FFoodProfitRate.ToString("F2"), row);
        }
        #endregion

        #region 填充分录汇总表
        private void FillSumEntity()
        {
            // The summary is cleared first so repeated saves do not stack rows. An empty grid or
            // any early return below leaves it empty.
            this.View.Model.DeleteEntryData("FSumEntity");
            DynamicObjectCollection dyColl = this.View.Model.DataObject["DE_EstimateFoodSalePlanEntry"] as DynamicObjectCollection;
            if (dyColl.Count == 0) { return; }

            List<int> foods = new List<int>();
            foreach (DynamicObject item in dyColl)
            {
                // Only rows with both a department and a dish take part, here and in the second
                // pass.
                if (item["FEntityDepartment"] != null && item["FFOODID"] != null)
                {
                    foods.Add(Convert.ToInt32(((DynamicObject)item["FFOODID"])["Id"]));
                }
            }
            if (foods.Count == 0) { return; }
            foods = foods.Distinct().ToList<int>();

            List<SqlParam> parameters = new List<SqlParam>();
            // The distinct dish ids go to the query as one integer-table parameter, which the
            // query joins against the recipe table.
            parameters.Add(new SqlParam("@FID", KDDbType.udt_inttable, foods.ToArray()));
            var finalSQL = string.Format(@" /*dialect*/ SELECT a.FFOODID,ISNULL(FFOODCOST,0) AS FFOODCOST FROM POS_FoodMaterialDef a
                         INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) T ON T.FId = a.FFOODID
                         WHERE a.FDocumentStatus = 'C' and a.FForbidStatus = 'A' AND a.FISDEFAULT='1'");
            DynamicObjectCollection dyCostPrice = DBUtils.ExecuteDynamicObject(this.Context, finalSQL, null, null, CommandType.Text, parameters.ToArray());
            // With no cost record for any dish, no summary is produced at all, even for rows that
            // have amounts.
            if (dyCostPrice == null || dyCostPrice.Count == 0)
            {
                return;
            }

            List<FoodSumEntry> list = new List<FoodSumEntry>();
            FoodSumEntry FFoodEntry;
            foreach (DynamicObject item in dyColl)
            {
                if (item["FEntityDepartment"] != null && item["FFOODID"] != null)
                {
                    FFoodEntry = new FoodSumEntry();
                    // The _id columns hold the referenced keys directly.
                    FFoodEntry.FDeptId = Convert.ToInt32(item["FEntityDepartment_id"]);
                    FFoodEntry.FFoodId = Convert.ToInt32(item["FFOODID_id"]);
                    FFoodEntry.FEstimateSaleQTY = item["FEstimateSaleQTY"] == null ? 0 : Convert.ToDecimal(item["FEstimateSaleQTY"]);
                    // Uses the amount stored on the row, not one recomputed here.
                    FFoodEntry.FEstimateSaleAMT = item["FEstimateSaleAMT"] == null ? 0 : Convert.ToDecimal(item["FEstimateSaleAMT"]);
                    // The first cost record for the dish is used. A dish without a record yields
                    // null, which Convert.ToDecimal turns into 0.
                    FFoodEntry.FFoodCostPrice = Convert.ToDecimal(dyCostPrice.Where(a => Convert.ToInt32(a["FFOODID"]) == Convert.ToInt32(item["FFOODID_id"])).Select(a => a["FFOODCOST"]).FirstOrDefault());
                    // Row cost is unit cost times estimated quantity.
                    FFoodEntry.FFoodCost = FFoodEntry.FFoodCostPrice * FFoodEntry.FEstimateSaleQTY;

                    list.Add(FFoodEntry);
                }
            }

            if (list.Count == 0) { return; }
            // Rows with department id 0 are dropped, then cost and amount are summed per
            // department.
            var query = list.Where(p => p.FDeptId != 0).GroupBy(p => new { p.FDeptId }).Select(s => new
            {
                deptid = s.Key.FDeptId,
                FoodCost = s.Sum(a => a.FFoodCost),
                SaleAmt = s.Sum(a => a.FEstimateSaleAMT)
            });

            Entity ent = this.View.Model.BusinessInfo.GetEntity("FSumEntity");
            // New rows are added straight to the entity's data collection and shown by the
            // UpdateView call after the loop.
            DynamicObjectCollection dyColl1 = this.View.Model.GetEntityDataObject(ent);
            int i = 0;
            decimal allCost = 0;
            decimal allSaleAmt = 0;
            DynamicObject dy;
            foreach (var item in query)
            {
                dy = new DynamicObject(ent.DynamicObjectType);
                // Sequence numbers start at 1 in grouping order.
                dy["Seq"] = i + 1;
                dy["Deptid_Id"] = item.deptid;
                // The full department object is fetched by id so the reference field displays, not
                // just its key.
                dy["Deptid"] = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetDynamicObjectValue(this.Context, "FDeptID", item.deptid.ToString(), this.View.BusinessInfo);
                dy["YgBussinessAmount"] = item.SaleAmt;
                dy["CostAmount"] = item.FoodCost;
                dy["Profit"] = item.SaleAmt - item.FoodCost;
                // Example: amount 1000 and cost 650 give a profit of 350 and a rate of 35. A zero
                // amount gives a rate of 0.
                dy["ProfitRate"] = item.SaleAmt == 0 ? 0 : ((item.SaleAmt - item.FoodCost) * 100) / item.SaleAmt;
                allCost += item.FoodCost;
                allSaleAmt += item.SaleAmt;
                dyColl1.Add(dy);
                i++;
            }

            this.View.UpdateView("FSumEntity");

            // The overall rate uses the totals over all departments, not an average of the
            // department rates.
            decimal rate = allSaleAmt == 0 ? 0 : ((allSaleAmt - allCost) * 100) / allSaleAmt;
            // A zero rate shows empty parentheses in the label rather than "0.00".
            this.View.GetControl("FProfitRate").Text = string.Format("毛利率({0}%)", rate == 0 ? "" : rate.ToString("F2"));
        }
        #endregion
    }
    /// <summary>
    /// Holds one qualifying entry row's department, dish, quantity, amount, unit cost and cost, for
    /// grouping in FillSumEntity.
    /// </summary>
    public class FoodSumEntry
    {
        public int FDeptId { get; set; }
        public int FFoodId { get; set; }
        public decimal FFoodCostPrice { get; set; }
        public decimal FEstimateSaleQTY { get; set; }
        public decimal FFoodCost { get; set; }
        public decimal FEstimateSaleAMT { get; set; }
    }
    /// <summary>
    /// 预估食品销量方案列表插件
    /// </summary>
    [Description("预估食品销量方案单据列表插件")]
    public class EsimateFoodSalePlanList : AbstractListPlugIn
    {
        /// <summary>
        /// Stops unapproval from the list in the same case as the bill plugin, checking each
        /// selected bill.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            try
            {
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    case "TBREJECT":
                        ListSelectedRowCollection rows = this.ListView.SelectedRowsInfo;
                        // With nothing selected, the unapproval is cancelled without a message.
                        if (rows.Count <= 0)
                        {
                            e.Cancel = true; break;
                        }
                        // The first selected bill whose F_JALMEREN_COMBO is "1" cancels the whole
                        // unapproval and shows one message naming that bill.
                        foreach (ListSelectedRow row in rows)
                        {
                            // Reads the value from the list's data row, so the column must be
                            // present in the list.
                            if (row.DataRow["F_JALMEREN_COMBO"] != null
                                && (row.DataRow["F_JALMEREN_COMBO"]).ToString() == "1")
                            {
                                this.View.ShowMessage(string.Format("单据{0}为酒席订单，不允许反审核！", (row.DataRow["FBILLNO"]).ToString()), MessageBoxType.Advise);
                                e.Cancel = true;
                                break;
                            }
                        }
                        break;
                    default:
                        break;
                }
                // The base handler runs even when the event was cancelled above.
                base.BarItemClick(e);
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user as an error message instead of being passed
                // on.
                this.View.ShowErrMessage(ex.Message, "", MessageBoxType.Error);
            }
        }
    }
}
