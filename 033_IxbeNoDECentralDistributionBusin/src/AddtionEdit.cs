/*
 * Form plug-in for the distribution markup bill. New bills get a currency from the creating
 * organization, and the tax-included flag is locked when a system parameter turns it on. Each
 * entry row's lot editor is enabled or disabled by whether its material uses lots. Store lookups
 * and typed store values are narrowed to organizations not already listed in the store collection.
 * Lot lookups are limited to the row's material and the creating organization. DataChanged reruns
 * the currency default or the row's lot state when the organization or a material changes.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.Core;
using IxbeNo.DE.Common;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Args;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.FIN.App.Core;
using IxbeNo.SCM.Business;
using IxbeNo.SCM.Stock.Business.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 【单据插件】加成表单据插件
    /// </summary>
    [Description("配送加成表表单插件")]
    public class AddtionEdit : AbstractBillPlugIn
    {
        #region 事件

        /// <summary>
        /// 初始化时间，设置单据的默认值
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewData(EventArgs e)
        {
            // Only the default creation mode gets the organization-based currency; other creation
            // modes keep the currency they arrive with.
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                this.SetDefault();
            }
            base.AfterCreateNewData(e);
        }

        /// <summary>
        ///  加载数据前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeBindData(EventArgs e)
        {
            base.BeforeBindData(e);

            // Runs before binding so each row's lot editor state matches its material when the
            // form is first shown.
            SetBomAndLotFieldStatus();
        }

        /// <summary>
        /// 加载数据后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            long userid = 0;
            // The parameter is read with user id 0, which makes it a system-wide setting rather
            // than a per-user one. A null result leaves tax mixing off.
            object objEnableCJMix = CommonServiceHelper.GetSystemParamValue<bool>(this.Context,
                                                    userid, "TM_SystemParameter",
                                                    "FENABLEDTAXMIX",
                                                    "ENABLEDTAXMIX", false);
            bool enabledTaxMix = false;
            if (objEnableCJMix != null)
            {
                enabledTaxMix = Convert.ToBoolean(objEnableCJMix);
            }
            if (enabledTaxMix)//开启时
            {
                //含税标志设置为不可修改，并赋值为”否“
                this.View.GetFieldEditor("FIsIncludedTax", 0).Enabled = false;
                // Only new bills are forced to "0"; bills opened for edit or view keep their
                // stored tax-included value, though the editor stays locked.
                if (View.OpenParameter.Status == OperationStatus.ADDNEW)
                {
                    this.View.Model.SetValue("FIsIncludedTax", "0");
                }
            }
        }

        /// <summary>
        /// 工作流相关功能
        /// </summary>
        /// <param name="e"></param>
        public override void EntryBarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            string sBarItemKey = e.BarItemKey.ToUpperInvariant();
            switch (sBarItemKey)
            {
                case "TBSUBAUDIT":
                case "TBSPLITAUDIT":
                    // These two audit buttons are blocked while the model has unsaved changes, so
                    // the audit never works on stale data.
                    if (this.View.Model.DataChanged)
                    {
                        e.Cancel = true;
                        View.ShowErrMessage(ResManager.LoadKDString("数据已更改,请先保存", "016061000000924", SubSystemType.SCM));
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        ///  对分配库位、批号的过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                    // 分配库位
                case "FSTOREID":
                    // When the store collection is empty, GetStoreIdFilter returns an empty string
                    // and SqlAppendAnd leaves the existing lookup filter unchanged.
                    e.ListFilterParameter.Filter = this.SqlAppendAnd(e.ListFilterParameter.Filter, GetStoreIdFilter(e.Row));
                    break;
                case "FLOT":
                {

                    //财务组织
                    DynamicObject orginfo = this.View.Model.GetValue("FCreateOrgId") as DynamicObject;
                    //处理 "CreateOrgId" 的属性，转换创建财务组织id
                    long orgid = Convert.ToInt64(orginfo["Id"]);
                    // A row with no material yields id 0, so the lot subquery then matches no
                    // material and the lookup returns no lots.
                    DynamicObject material = this.View.Model.GetValue("FMaterialId", e.Row) as DynamicObject;

                    long MaterialId = material == null ? 0 : Convert.ToInt64(material["Id"]);

                    // Both branches add the same predicate: lots whose material master maps to the
                    // row's material and whose use organization is the creating organization. The
                    // second branch first adds " AND" to keep the existing filter.
                    if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter = string.Format(@" exists (select 1 from t_bd_lotmaster tbl 
 inner join t_bd_material tbc on tbl.fmaterialid = tbc.fmasterid 
 where fmaterialid = tbl.fmaterialid and tbc.fmaterialid = {0}) and fuseorgid = {1} ", MaterialId, orgid);
                    }
                    else
                    {
                        e.ListFilterParameter.Filter += " AND" + string.Format(@" exists (select 1 from t_bd_lotmaster tbl 
 inner join t_bd_material tbc on tbl.fmaterialid = tbc.fmasterid
 where fmaterialid = tbl.fmaterialid and tbc.fmaterialid = {0} ) and fuseorgid = {1} ", MaterialId, orgid);
                    }
                }
                break;
            }
        }
        /// <summary>
        /// 数据值更改前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            switch (e.BaseDataFieldKey.ToUpper())
            {
                    // 分配库位
                case "FSTOREID":
                    // Applies the same store exclusion as the F7 lookup, so a store number typed
                    // directly cannot select an organization already in the list.
                    e.Filter = this.SqlAppendAnd(e.Filter, GetStoreIdFilter(e.Row));
                    break;
            }
        }

        /// <summary>
        /// 值更改后
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            string key = e.Field.Key.ToUpper();

            switch (key)
            {
                case "FCREATEORGID":// 组织
                    // A new creating organization resets the currency to that organization's
                    // default.
                    this.SetDefault();
                    break;
                case "FMATERIALID":// 物料
                    // Only the changed row is re-evaluated; other rows keep their lot editor
                    // state.
                    this.SetRowBomAndLotFieldStatus(e.Row);
                    break;
            }

            base.DataChanged(e);
        }
        #endregion

        #region 方法
        /// <summary>
        /// Flags entry rows that share a material with another row, unless one row's PriceBase is
        /// at least the other row's positive ToQty. Row 0 (PriceBase 0, ToQty 10) and row 1
        /// (PriceBase 10, ToQty 20) pass. If row 1's PriceBase is 5, both rows are flagged. The
        /// error then lists 第1行、第2行 and returns true.
        /// </summary>
        private bool IsExistEntry()
        {
            int Count = this.View.Model.GetEntryRowCount("FEntity");
            string strRowNum = "";
            int isFail = 0;

            // Values are read by index from this collection, so it is expected to hold at least as
            // many rows as the FEntity count.
            DynamicObjectCollection enitrys = this.View.Model.DataObject["SCMS_ADDTIONLISTENTRY"] as DynamicObjectCollection;

            DataTable CopyRows = new DataTable();

            CopyRows.Columns.Add(new DataColumn("RowID", typeof(int)));
            CopyRows.Columns.Add(new DataColumn("MaterialId_Id", typeof(string)));
            CopyRows.Columns.Add(new DataColumn("ToQty", typeof(decimal)));
            CopyRows.Columns.Add(new DataColumn("PriceBase", typeof(decimal)));

            #region
            for (int i = 0; i < Count; i++)
            {
                DataRow Row;
                Row = CopyRows.NewRow();
                Row["RowID"] = i;
                Row["MaterialId_Id"] = enitrys[i]["MaterialId_Id"];
                Row["PriceBase"] = enitrys[i]["PriceBase"];
                Row["ToQty"] = enitrys[i]["ToQty"];
                CopyRows.Rows.Add(Row);

            }
            // This self-join on material pairs every row with every other row of the same
            // material. Because each pair is seen in both orders, a conflicting pair can yield
            // both row ids, and the same id can appear more than once.
            var Result = CopyRows.AsEnumerable().Join(CopyRows.AsEnumerable(),
                               d1 => new { FMaterialID = d1.Field<string>("MaterialId_Id") },
                               d2 => new { FMaterialID = d2.Field<string>("MaterialId_Id") },
                               (d1, d2) => new { d1, d2 }
                               ).Where(a => a.d1.Field<int>("RowID") != a.d2.Field<int>("RowID")
                               && !((a.d2.Field<decimal>("PriceBase") >= a.d1.Field<decimal>("ToQty") && a.d1.Field<decimal>("ToQty") > 0) || (a.d1.Field<decimal>("PriceBase") >= a.d2.Field<decimal>("ToQty") && a.d2.Field<decimal>("ToQty") > 0))).Select(a => a.d1.Field<int>("RowID"));

            foreach (int rowid in Result.AsEnumerable<int>())
            {
                string row = "第" + (rowid + 1).ToString() + "行、";
                // Duplicate row ids from the join are dropped by checking the accumulated text, so
                // isFail counts distinct rows rather than pairs.
                if (strRowNum.IndexOf(row) <= -1)
                {
                    strRowNum = strRowNum + row;
                    isFail = isFail + 1;
                }
            }

            if (isFail > 0)
            {
                this.View.ShowErrMessage(string.Format("该配送加成表在【物料从和至】区间有重叠，条数为{0}，分别是：{1}。", isFail.ToString(), strRowNum.TrimEnd('、')), "", MessageBoxType.Error);
                return true;
            }
            #endregion
            return false;
        }

        /// <summary>
        /// If the organization has no default currency info, FCurrencyId is left untouched. If the
        /// info exists but has no FCyForID, the currency is set to 0.
        /// </summary>
        void SetDefault()
        {
            long currentOrgID = SCMCommon.GetBaseDataLongValue(this, "FCreateOrgId");
            JSONObject jsoncurrency = DECommon.GetDefaultCurrencyAndExchangeTypeByOrgId(this.Context, currentOrgID);
            if (jsoncurrency != null)
            {
                long currencyID = 0;
                if (jsoncurrency["FCyForID"] != null)
                {
                    currencyID = Convert.ToInt64(jsoncurrency["FCyForID"]);
                }
                this.View.Model.SetValue("FCurrencyId", currencyID);
            }
        }
        /// <summary>
        /// 相应的SQL条件拼接
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="strMaterialId"></param>
        /// <returns></returns>
        private string SqlAppendAnd(string filter, string strMaterialId)
        {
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

        /// <summary>
        /// 分配库位过滤
        /// </summary>
        /// <param name="currentRowNum"></param>
        /// <returns></returns>
        private string GetStoreIdFilter(int currentRowNum)
        {
            // Lists the StoreId_ID of every store row that has a StoreId. Those ids become a NOT
            // IN list on FOrgId, e.g. ids 101 and 102 give " FOrgId NOT IN (101,102)".
            DynamicObjectCollection collection = this.Model.DataObject["SCMS_SUITSTORES"] as DynamicObjectCollection;
            List<string> list = new List<string>();
            list = collection
                    .Where(p => !ObjectUtils.IsNullOrEmpty(p["StoreId"]))
                    .Select(x => x["StoreId_ID"].ToString())
                    .ToList();
            if (!list.Any())
            {
                return string.Empty;
            }
            return string.Format(@" FOrgId NOT IN ({0})", string.Join(",", list));
        }

        private void SetBomAndLotFieldStatus()
        {
            // The lot control is enabled as a whole first. Then each row's editor is switched by
            // its material, and rows without a material stay enabled.
            this.View.GetControl("FLot").Enabled = true;
            Entity entity = this.View.BusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection entiyDataCollectionObj = (this.View.Model as IDynamicFormModel).GetEntityDataObject(entity) as DynamicObjectCollection;
            for (int row = 0; row < entiyDataCollectionObj.Count; row++)
            {
                this.SetRowBomAndLotFieldStatus(row);
            }
        }

        private void SetRowBomAndLotFieldStatus(int row)
        {
            DynamicObject material = this.View.Model.GetValue("FMaterialId", row) as DynamicObject;
            if (material != null)
            {
                // The lot editor is enabled only when the material check reports lot control with
                // price effect.
                bool enabled = SCMCommon.CheckMaterialIsEnableLotAndAffactPrice(material);
                this.View.GetFieldEditor("FLot", row).Enabled = enabled;
            }
        }
        #endregion
    }
}
