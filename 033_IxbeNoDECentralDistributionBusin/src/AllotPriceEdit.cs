/*
 * A form plugin for the distribution price list bill handles defaults, lookups, editability and
 * validation. On a plain new bill it takes the default currency from the creating organization.
 * When an entry row's material changes, it clears the lot, re-decides whether the lot is editable
 * from the material, and reloads the tax rate with a direct database query. Store lookups, both F7
 * and by number, exclude stores already listed in the applicable-stores entry. Lot lookups are
 * limited to lots of the row's material in the creating organization. Sub-audit and split-audit
 * are blocked while there are unsaved changes. A header rule shows or hides a tab from
 * FLimitStores, and IsExistEntry checks entry rows for overlapping quantity and date ranges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DependencyRules;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.Business;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 配送价目表表单插件
    /// </summary>
    [Description("配送价目表表单插件")]
    public class AllotPriceEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// {0} is the tax rate id and {1} the user's locale LCID. Both are filled with numbers in
        /// GetTaxRateInfo, and the localized join keeps only rates that have a row for that locale.
        /// </summary>
        private const String TAXRATESQL = "select A.FTAXRATE from T_BD_TAXRATE A Inner Join T_BD_TAXRATE_L L " +
                                         " ON A.FID = L.FID " + " AND A.FID = {0} and L.FLocaleID={1}";
        public override void OnInitialize(InitializeEventArgs e)
        {
            // The rule registers ChangeLimitStores on the bill head. It fires each time
            // FLimitStores changes value.
            base.View.RuleContainer.AddPluginRule("FBillHead", RaiseEventType.ValueChanged, ChangeLimitStores, new string[] { "FLimitStores" });
        }

        public override void AfterCreateNewData(EventArgs e)
        {
            // Only a plain new bill (CreateFrom.Default) gets the currency default. Other creation
            // modes keep the values they bring.
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
                this.SetDefault();

            base.AfterCreateNewData(e);
        }

        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {

            base.AfterBarItemClick(e);


        }        
        /// <summary>
        /// 单据工具条按钮单击事件调用前
        /// </summary>
        /// <param name="e"></param>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            //工具栏业务操作前
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBSUBAUDIT":
                case "TBSPLITAUDIT":
                    // If the model has unsaved changes, both audit buttons are cancelled and the
                    // user is advised to save first.
                    if (this.View.Model.DataChanged)
                    {
                        e.Cancel = true;
                        this.View.ShowErrMessage(ResManager.LoadKDString("数据已更改,请先保存", "016061000000924", SubSystemType.SCM, new object[0]), "", MessageBoxType.Advise);
                    }

                    break;

            }
        }
        private void ChangeLimitStores(DynamicObject row, object dynamicRow)
        {
            string limitStores = Convert.ToString(row["LimitStores"]);
            // FTab_P1 is visible only while FLimitStores holds non-blank text.
            this.View.StyleManager.SetVisible("FTab_P1", null, !string.IsNullOrWhiteSpace(limitStores));

        }

        #region 关键方法

        public override void AfterBindData(EventArgs e)
        {
            long orgId = 0;
            // The profile is read for organization 0. A null result counts as tax mix disabled.
            object isIncludedTax = CommonServiceHelper.GetSystemProfile(Context, orgId, "TM_SystemParameter", "ENABLEDTAXMIX", false);
            bool isEnableTaxMix = false;
            if (isIncludedTax != null)
            {
                isEnableTaxMix = Convert.ToBoolean(isIncludedTax);
            }
            if (isEnableTaxMix)
            {
                // When tax mix is enabled, FIsIncludedTax is locked, and a new bill has it forced
                // to "0". Existing bills keep their stored value.
                this.View.GetFieldEditor("FIsIncludedTax", 0).Enabled = false;
                if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
                {
                    this.Model.SetValue("FIsIncludedTax", "0");
                }
            }
        }

        public override void BeforeBindData(EventArgs e)
        {
            base.BeforeBindData(e);
            this.SetBomAndLotFieldStatus();
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            switch (e.Field.Key.ToUpper())
            {
                // 清空批次并按物料设置批次的可录入状态
                case "FMATERIALID":
                    // The lot is cleared first because a lot chosen for the old material no longer
                    // applies.
                    this.Model.SetValue("FLot", null, e.Row);
                    this.SetRowBomAndLotFieldStatus(e.Row); //设置该行内批次可录入状态

                    // 更新税率
                    Entity entryEntity = this.View.Model.BillBusinessInfo.GetEntity("FEntity");
                    DynamicObject row = this.View.Model.GetEntityDataObject(entryEntity, e.Row);
                    DynamicObject dyMaterial = row["MaterialId"] as DynamicObject;
                    if (dyMaterial == null)
                        return;

                    // The tax rate id comes from the first MaterialBase row of the material.
                    DynamicObjectCollection materialBaseCol = dyMaterial["MaterialBase"] as DynamicObjectCollection;
                    DynamicObject materialBase = materialBaseCol[0];
                    string taxrateId = materialBase["TaxRateId_Id"].ToString();
                    DynamicObjectCollection dyCol = GetTaxRateInfo(this.Context, taxrateId);
                    decimal taxrate = 0;
                    // When the query returns no row, the rate becomes 0. A taxrateId that does not
                    // parse as a number queries id 0.
                    if (dyCol.Count > 0)
                    {
                        DynamicObject item = dyCol[0];
                        taxrate = (decimal)item["FTAXRATE"];
                    }
                    this.View.Model.SetValue("FTAXRATE", taxrate, e.Row);
                    // The view is refreshed so the new rate shows at once in that row.
                    this.View.UpdateView("FTAXRATE", e.Row);
                    break;

                case "FCREATEORGID":
                    // Changing the creating organization re-runs SetDefault, which replaces the
                    // currency with the new organization's default.
                    this.SetDefault();
                    break;





                case "FROWAUDITSTATUS":
                    //单据行确认状态为A时，不需要设置，反审核/撤销确认状态时设置
                    if (e.NewValue.ToString() != "A")
                    {
                        this.SetRowBomAndLotFieldStatus(e.Row); //设置该行内批次可录入状态
                    }
                    break;
            }
            base.DataChanged(e);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FSTOREID":
                    // Adds the applicable-stores exclusion to the F7 list filter.
                    e.ListFilterParameter.Filter = this.SqlAppendAnd(e.ListFilterParameter.Filter, this.GetStoreIdFilter(e.Row));
                    break;
                case "FLOT":
                    {
                        DynamicObject createOrg = (DynamicObject)this.View.Model.GetValue("FCreateOrgId");
                        // The creating organization becomes the use-org condition on the lot list.
                        long useOrgId = Convert.ToInt64(createOrg["Id"]);
                        DynamicObject dyMaterial = (DynamicObject)this.View.Model.GetValue("FMaterialId", e.Row);
                        // With no material on the row, materialId is 0. No lot matches that id, so
                        // the list comes up empty.
                        long materialId = (dyMaterial == null) ? 0 : Convert.ToInt64(dyMaterial["Id"]);
                        // The lot condition stands alone when there is no prior filter and is
                        // ANDed to an existing one otherwise. Both branches require a lot-master
                        // row whose material maps through t_bd_material to the row's material.
                        if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.ListFilterParameter.Filter))
                        {
                            e.ListFilterParameter.Filter = string.Format(
                                   " exists (select 1 from t_bd_lotmaster tbl \r\n" +
                                   " inner join t_bd_material tbc on tbl.fmaterialid = tbc.fmasterid \r\n" +
                                   " where fmaterialid = tbl.fmaterialid and tbc.fmaterialid = {0}) and fuseorgid = {1} ",
                                   materialId, useOrgId);
                        }
                        else
                        {
                            e.ListFilterParameter.Filter +=
                                       string.Format(" AND exists (select 1 from t_bd_lotmaster tbl \r\n" +
                                       " inner join t_bd_material tbc on tbl.fmaterialid = tbc.fmasterid\r\n" +
                                       " where fmaterialid = tbl.fmaterialid and tbc.fmaterialid = {0} ) and fuseorgid = {1} ",
                                       materialId, useOrgId);
                        }
                    }
                    break;
            };
        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            switch (e.BaseDataFieldKey.ToUpper())
            {
                case "FSTOREID":
                    // Applies the same store exclusion when a store is entered by number, so both
                    // entry paths are restricted.
                    e.Filter = this.SqlAppendAnd(e.Filter, this.GetStoreIdFilter(e.Row));
                    break;
            }


        }

        /// <summary>
        /// 等于：{where} and {condition}
        /// </summary>
        private string SqlAppendAnd(string filter, string strMaterialId)
        {
            // An empty condition returns the filter unchanged. For example, filter "A" with
            // condition "B" gives "A And B", while a null or empty filter gives just "B".
            if (strMaterialId.Length == 0)
            {
                return filter;
            }
            if (!ObjectUtils.IsNullOrEmpty(filter))
            {
                filter = filter + " And " + strMaterialId;
            }
            else
            {
                filter = strMaterialId;
            }
            return filter;
        }

        #region 实现方法
        /// <summary>
        /// 等于：SET DEFAULT VALUE
        /// </summary>
        private void SetDefault()
        {
            // 按创建组织设置默认币别

            long lCreateOrgId = SCMCommon.GetBaseDataLongValue(this, "FCreateOrgId", -1);

            // When the organization yields no default, the currency is left as it is. When a
            // default exists but FCyForID is null, the currency is set to 0.
            JSONObject defVal = DECommon.GetDefaultCurrencyAndExchangeTypeByOrgId(this.Context, lCreateOrgId);
            if (defVal != null)
            {
                long cur = 0;
                if (defVal["FCyForID"] != null)
                {
                    cur = Convert.ToInt64(defVal["FCyForID"]);
                }
                this.Model.SetValue("FCurrencyId", cur);
            }
        }



        /// <summary>
        /// 配料方案和配送价目表是否存在重叠
        /// </summary>
        /// <returns></returns>
        private bool IsExistEntry()
        {
            // Entry rows are copied into a DataTable with their row index, so the self-join below
            // can report row numbers.
            int count = this.Model.GetEntryRowCount("FEntity");
            string rowName = "";
            int sum = 0;
            DynamicObjectCollection entry = this.Model.DataObject["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("RowID", typeof(int)));
            dt.Columns.Add(new DataColumn("MaterialId_Id", typeof(string)));
            dt.Columns.Add(new DataColumn("ToQty", typeof(decimal)));
            dt.Columns.Add(new DataColumn("PriceBase", typeof(decimal)));
            dt.Columns.Add(new DataColumn("EffectiveDate", typeof(DateTime)));
            dt.Columns.Add(new DataColumn("ExpiryDate", typeof(DateTime)));
            dt.Columns.Add(new DataColumn("Lot", typeof(int)));
            dt.Columns.Add(new DataColumn("AuxPropId", typeof(int)));
            for (int i = 0; i < count; i++)
            {
                DataRow row = dt.NewRow();
                row["RowID"] = i; 
                row["MaterialId_Id"] = entry[i]["MaterialId_Id"];
                row["PriceBase"] = entry[i]["PriceBase"];
                row["ToQty"] = entry[i]["ToQty"];
                // A missing effective date, or an effective date later than the expiry date, stops
                // the check at once. The error names the 1-based row, and the method returns true.
                if(entry[i]["EffectiveDate"] == null||entry[i]["EffectiveDate"] == DBNull.Value || Convert.ToDateTime(entry[i]["EffectiveDate"])> Convert.ToDateTime(entry[i]["ExpiryDate"]))
                {
                    this.View.ShowErrMessage(string.Format("该配送价目表生效和失效日期不能为空，且生效日期需小于等于失效日期，行号为：{0}。",(i+1).ToString()), "", MessageBoxType.Error); return true;
                }
                row["EffectiveDate"] = entry[i]["EffectiveDate"];
                row["ExpiryDate"] = entry[i]["ExpiryDate"];
                row["Lot"] = entry[i]["Lot_Id"];
                dt.Rows.Add(row);
            }

            var query = from d1 in dt.AsEnumerable()
                        join d2 in dt.AsEnumerable() on new { Subt1 = d1.Field<string>("MaterialId_Id"), Subt2 = d1.Field<Int32>("Lot") } equals new { Subt1 = d2.Field<string>("MaterialId_Id"), Subt2 = d2.Field<Int32>("Lot") }
                        where d1.Field<Int32>("RowID") != d2.Field<Int32>("RowID")
                        && d2.Field<DateTime>("EffectiveDate") < d1.Field<DateTime>("ExpiryDate") && d2.Field<DateTime>("ExpiryDate")> d1.Field<DateTime>("EffectiveDate") 
                        && !((d2.Field<decimal>("PriceBase") >= d1.Field<decimal>("ToQty") && d1.Field<decimal>("ToQty") > 0) 
                        || (d1.Field<decimal>("PriceBase") >= d2.Field<decimal>("ToQty") && d2.Field<decimal>("ToQty") > 0))
                        select d1.Field<Int32>("RowID");

            foreach (var number in query.AsEnumerable())
            {
                string rowText = "第" + (number + 1).ToString() + "行、";
                // Each conflicting pair is produced from both sides, so a row can appear more than
                // once. The text check keeps each row once, and sum counts distinct rows.
                if (rowName.IndexOf(rowText) <= -1)
                {
                    rowName += rowText;
                    sum++;
                }
            }
            if (sum > 0)
            {
                // Reports the distinct row count and the list of row numbers, with the trailing
                // separator trimmed, then returns true. False means no date error and no overlap.
                this.View.ShowErrMessage(string.Format("该配送价目表在【物料从和至】区间且【生效和失效】区间有重叠，条数为{0}，分别是：{1}。", sum.ToString(), rowName.TrimEnd(new Char[] { '、' })), "", MessageBoxType.Error); return true;
            }
            return false;
        }

        #region 获取税率sql
        private static DynamicObjectCollection GetTaxRateInfo(Context ctx, string iRateID)
        {
            long rateId;
            long.TryParse(iRateID, out rateId);
            string sWhere = string.Format(TAXRATESQL, rateId, ctx.UserLocale.LCID);
            // Returns the rows of the formatted SQL, which hold only FTAXRATE. The caller reads
            // the first one.
            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(ctx, sWhere, null, null, CommandType.Text);
            return result;
        }
        #endregion
        /// <summary>
        /// 生成门店过滤条件方法
        /// </summary>
        /// <returns>门店过滤条件</returns>
        private string GetStoreIdFilter(int row)
        {
            //得到适用门店分录
            DynamicObjectCollection CHECK_APPLYSTORE = this.Model.DataObject["SCMS_APPLYSTORES"] as DynamicObjectCollection;
            //生成门店过滤条件
            List<string> list = new List<string>();
            // Only rows with a store set contribute ids. Stores 101 and 102 give " FOrgId NOT IN
            // (101,102)", and an empty list gives an empty string, so no filter is added.
            list = CHECK_APPLYSTORE.Where(p => !ObjectUtils.IsNullOrEmpty(p["StoreId"])).Select(x => x["StoreId_ID"].ToString()).ToList();
            if (!list.Any())
            {
                return string.Empty;
            }
            return string.Format(" FOrgId NOT IN ({0})", string.Join(",", list));
        }
        #region 批次，BOM可录入状态
        /// <summary>
        /// 设置表单上的BOM字段和批次字段编辑状态为可录入
        /// 
        /// </summary>
        private void SetBomAndLotFieldStatus()
        {
            // The lot control is enabled as a whole first. Each row then gets its own editor state
            // from its material.
            this.View.GetControl("FLot").Enabled = true;
            // 启用批次时设置单据体批次的编辑状态
            Entity entity = this.View.BusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection dyColl = this.Model.GetEntityDataObject(entity);

            for (var row = 0; row < dyColl.Count; row++)
            {
                this.SetRowBomAndLotFieldStatus(row);
            }
        }
        /// <summary>
        /// 设置指定行内的BOM字段和批次字段编辑状态为可录入
        /// </summary>
        /// <param name="row"></param>
        private void SetRowBomAndLotFieldStatus(int row)
        {
            DynamicObject material = this.Model.GetValue("FMaterialId", row) as DynamicObject;
            // A row without a material keeps whatever lot editor state it already has.
            if (material == null)
            {
                return;
            }
            bool enableLot = SCMCommon.CheckMaterialIsEnableLotAndAffactPrice(material);
            Control control = this.View.GetFieldEditor("FLot", row);
            // The row's lot editor is enabled exactly when
            // SCMCommon.CheckMaterialIsEnableLotAndAffactPrice returns true for the material.
            control.Enabled = enableLot;
        }
        #endregion

        #endregion

        #endregion

    }
}
