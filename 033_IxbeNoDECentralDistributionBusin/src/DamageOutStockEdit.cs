/*
 * Drives the edit form of a stock-out document for damaged goods by reacting to form events on its
 * header and its entry rows in "FEntity". A new document that is not a copy gets default
 * currencies, exchange type and exchange rate. Field changes then spread values outward: material
 * and header owner changes push owner and keeper values and their editability onto rows, stock
 * changes pick a stock status, and currency or date changes recompute the rate. Every change also
 * ends in a reference-price refresh. Lookup lists for stock and stock status are narrowed by
 * querying each other's status types. All helpers share only the view model and re-read header
 * values such as the stock org on each call.
 */
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.CentralKitchen.Business.PlugIn;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.Business;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 损耗出库单动态表单插件
    /// </summary>
    public class DamageOutStockEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// Runs once the model is built; a copied document keeps the currency and rate it was
        /// copied with, since defaults are applied only to fresh new documents.
        /// </summary>
        public override void AfterCreateModelData(EventArgs e)
        {
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW && this.View.OpenParameter.CreateFrom != CreateFrom.Copy)
            {
                SetDefault();
            }
        }

        /// <summary>
        /// Narrows the lookup list before it opens, using the values of the row being edited
        /// (e.Row); any filter already on the list is kept.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string filter;
            // Keys are upper-cased before comparing, so the field key's casing does not matter.
            if (e.FieldKey.ToUpper().Equals("FSTOCKID"))
            {
                // The list is narrowed only when the helper returns true, meaning it built a
                // non-empty filter; otherwise the full list is shown.
                if (this.GetStockFieldFilter(e.FieldKey, out filter, e.Row))
                {
                    // An empty existing filter is replaced outright, so the result never starts
                    // with a dangling " AND ".
                    if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter = filter;
                    }
                    else
                    {
                        e.ListFilterParameter.Filter += " AND " + filter;
                    }
                }
            }
            else if (e.FieldKey.ToUpper().Equals("FPDSTOCKSTATUSID"))
            {
                // Stock status choices are limited to the status types allowed by the row's
                // selected stock.
                if (this.GetStockStatusFieldFilter(e.FieldKey, out filter, e.Row))
                {
                    if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter = filter;
                    }
                    else
                    {
                        e.ListFilterParameter.Filter += " AND " + filter;
                    }
                }
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            // One upper-cased key drives the switch, and several keys share a branch, such as the
            // four that recompute the exchange rate.
            string key = e.Field.Key.ToUpper();
            switch (key)
            {
                case "FAPPLICATIONORGID":
                    // Changing the application org re-applies the default currencies and rate.
                    SetDefault();
                    break;

                case "FMATERIALID":
                    // Order matters: the first call sets the row owner from the stock org, then
                    // the second overwrites the row owner type and owner with the header values,
                    // so the header owner wins.
                    SetDefOwnerAndKeeperValue(e.Row);
                    SetDefKeeperTypeAndKeeperValue(e.Row);
                    SetProductDate(e.Row);
                    break;

                case "FOWNERIDHEAD":
                    var ownerValue = Convert.ToString(e.NewValue);
                    // A header owner change is pushed to every row, not only the current one.
                    SetKeeperTypeAndKeeper(ownerValue);
                    break;

                case "FKEEPERTYPEID":
                    var keeperTypelValue = Convert.ToString(e.NewValue);
                    // Only the keeper's editability on this row changes; its value is left as is.
                    SetKeeperValue(keeperTypelValue, e.Row);
                    break;

                case "FSTOCKID":
                    DynamicObject sStock = this.View.Model.GetValue("FStockId") as DynamicObject;
                    // Passes the stock, the row and the status field key to the shared helper that
                    // fills a default stock status.
                    IxbeNo.SCM.Business.SCMCommon.TakeDefaultStockStatusOther(this, "FStockStatusId", sStock, e.Row, "0");
                    break;

                case "FSTOCKERID":
                    // Fills the stocker group field from the chosen stocker through the shared
                    // helper.
                    IxbeNo.DE.Common.DECommon.SetGroupValue(this, "FStockerId", "FStockerGroupId", "WHY");
                    break;

                case "FBASECURRID":
                case "FEXCHANGETYPEID":
                case "FSETTLECURRID":
                case "FDATE":
                    // Any of these four fields feeds the rate lookup, so each change recomputes
                    // the rate.
                    SetExchangeRate();
                    break;
            }
            // Runs after every change, whatever field was edited; the comma-led list of upper-case
            // keys goes to the helper with the entry, quantity, price and tax field keys it works
            // on.
            IxbeNo.DE.CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(
                    this, e, ",FMATERIALID,FSTOCKID,FOWNERID,FSTOCKORGID,FLOT_TEXT,FQTY,FBASEQTY,FUNITID,FBASEUNITID",
                    "FSTOCKORGID", "FEntity", "Entity", "FMATERIALID", "", "FDATE",
                    "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEQTY",
                    "FQty", "FReferencePrice", "FUNITID", "FIsIncludedTax",
                    "FEntryTaxRate", false, null);

            // The base handler runs last, so it sees the values this plugin has just written.
            base.DataChanged(e);
        }

        #region 设置默认值
        /// <summary>
        /// 设置默认值
        /// </summary>
        private void SetDefault()
        {
            // Names the header fields for settle org, exchange type, base currency and settle
            // currency that the helper fills; the rate is computed afterwards because it reads
            // those same fields.
            GetLocalCurrencyArgs args1 = new GetLocalCurrencyArgs("1", "FSettleOrgID", "FEXCHANGETYPEID", "FBaseCurrId", "FSettleCurrId", "", "");
            IxbeNo.SCM.Business.SCMCommon.SetDefCurrencyAndExchangeType(this, args1);
            this.SetExchangeRate();
        }
        private void SetExchangeRate()
        {
            // The rate needs all three values; if any is missing the method returns and the
            // current rate stays unchanged.
            DynamicObject currency = this.View.Model.GetValue("FBaseCurrId") as DynamicObject;
            DynamicObject exchangeType = this.View.Model.GetValue("FExchangeTypeID") as DynamicObject;
            DynamicObject settleCurrency = this.View.Model.GetValue("FSettleCurrID") as DynamicObject;
            if (currency == null || exchangeType == null || settleCurrency == null)
            {
                return;
            }
            long currencyId = Convert.ToInt64(currency["Id"]);
            int exchangeTypeID = Convert.ToInt32(exchangeType["Id"]);
            long settleCurrencyId = Convert.ToInt64(settleCurrency["Id"]);
            // An empty document date counts as no date; like equal currencies, it gives a rate of 1.
            DateTime rateDate = this.View.Model.GetValue("FDate") == null ? DateTime.MinValue : (DateTime)this.View.Model.GetValue("FDate");
            //如果主币本币或单据日期为空则汇率为1
            if (currencyId == settleCurrencyId || rateDate == DateTime.MinValue)
            {
                // Example: base and settle currency both with id 1 gives rate 1 without calling
                // the service, and the field's decimal scale is left untouched.
                this.Model.SetValue("FExchangeRate", 1);
                return;
            }
            // The settle currency is passed as the source and the base currency as the target,
            // with the document date as both ends of the date range; Key carries the rate and
            // Value its number of decimals.
            KeyValuePair<decimal, int> exchangeInfo = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, settleCurrencyId, currencyId, exchangeTypeID, rateDate, rateDate);
            this.Model.SetValue("FExchangeRate", exchangeInfo.Key);
            // The rate editor's display scale follows the returned decimals, so Value 6 shows six
            // places.
            this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale = Convert.ToInt16(exchangeInfo.Value);
        }
        #endregion

        #region 价目表功能
        private void ShowPriceList(string formID)
        {
            int rowIndexs;
            long materialId, distributionOrgId, priceOrgId;
            DynamicObject entityCurrentRow;
            // Single-select child form tied to this page, so the form knows its parent.
            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            parameter.MultiSelect = false;
            parameter.ParentPageId = this.View.PageId;
            parameter.FormId = formID;
            // With no current entry row, the form opens without any custom parameters.
            if (this.Model.TryGetEntryCurrentRow("FEntity", out entityCurrentRow, out rowIndexs))
            {
                materialId = Convert.ToInt32(entityCurrentRow["MaterialId_id"]);
                distributionOrgId = Convert.ToInt32((this.Model.DataObject["FDistributionOrgId"] as DynamicObject)["Id"]);
                priceOrgId = Convert.ToInt32(entityCurrentRow["FApplicationOrgId_id"]);
                // Each id is passed only when non-zero, so the opened form sees an absent key
                // rather than "0".
                if (materialId != 0) { parameter.CustomParams.Add("MaterialID", materialId.ToString()); }
                if (priceOrgId != 0) { parameter.CustomParams.Add("ReqOrgID", priceOrgId.ToString()); }
                if (distributionOrgId != 0) { parameter.CustomParams.Add("DistributionOrgId", distributionOrgId.ToString()); }
            }
            // AfterShowLock is called back with the form's result when the form closes.
            this.View.ShowForm(parameter, AfterShowLock);
        }

        protected void AfterShowLock(FormResult result)
        {
        }
        #endregion

        #region 联动设置
        /// <summary>
        /// 设置货主和保管者默认值
        /// </summary>
        private void SetDefOwnerAndKeeperValue(int row = -1)
        {
            // Stock org id, or 0 when no stock org is set; 0 blocks the assignments below.
            long stockOrgValue = 0;
            var sStockOrgValue = this.View.Model.GetValue("FStockOrgId") as DynamicObject;
            stockOrgValue = sStockOrgValue == null ? 0 : Convert.ToInt64(sStockOrgValue["Id"]);
            // row -1 means every row. For example, with 3 rows the loop covers 0 to 2; otherwise
            // the loop runs for the single given row.
            int startRow = row;
            int endRow = row;
            if (row == -1)
            {
                startRow = 0;
                endRow = this.View.Model.GetEntryRowCount("FEntity") - 1;
            }
            for (int i = startRow; i <= endRow; i++)
            {
                string ownerType;
                // When an owner type exists, the owner is first cleared and then set to the stock
                // org. That happens only for type "BD_OwnerOrg", compared case-insensitively, with
                // a known stock org; otherwise it stays empty.
                var ownerTypeValue = this.Model.GetValue("FOwnerTypeId", i);
                if (ownerTypeValue != null)
                {
                    ownerType = ownerTypeValue.ToString();
                    this.Model.SetItemValueByNumber("FOwnerId", "", i);
                    if (!string.IsNullOrWhiteSpace(ownerType) && StringUtils.EqualsIgnoreCase(ownerType, "BD_OwnerOrg") && stockOrgValue > 0)
                    {
                        this.Model.SetValue("FOwnerId", stockOrgValue.ToString(), i);
                    }
                }
                // Keeper follows the same rule with type "BD_KeeperOrg"; the ownerType variable is
                // reused here for the keeper type.
                var keeperTypeValue = this.Model.GetValue("FKeeperTypeId", i);
                if (keeperTypeValue != null)
                {
                    ownerType = keeperTypeValue.ToString();
                    this.Model.SetItemValueByNumber("FKeeperId", "", i);
                    if (!string.IsNullOrWhiteSpace(ownerType) && StringUtils.EqualsIgnoreCase(ownerType, "BD_KeeperOrg") && stockOrgValue > 0)
                    {
                        this.Model.SetValue("FKeeperId", stockOrgValue.ToString(), i);
                    }
                }
            }
        }

        /// <summary>
        /// 设置单据头货主，明细行货主，保管者类别，保管者默认值
        /// </summary>
        private void SetDefKeeperTypeAndKeeperValue(int row)
        {
            // Copies the header owner type and owner onto the given row; the header owner id is 0
            // when none is chosen.
            var ownerTypeValue = this.View.Model.GetValue("FOwnerTypeIdHead");
            string ownerType = "";
            if (ownerTypeValue != null)
            {
                ownerType = Convert.ToString(ownerTypeValue);
            }
            long ownerValue = 0;
            var sOwnerValue = this.View.Model.GetValue("FOwnerIdHead") as DynamicObject;
            ownerValue = sOwnerValue == null ? 0 : Convert.ToInt64(sOwnerValue["Id"]);

            long stockOrgValue = 0;
            var sStockOrgValue = this.View.Model.GetValue("FStockOrgId") as DynamicObject;
            stockOrgValue = sStockOrgValue == null ? 0 : Convert.ToInt64(sStockOrgValue["Id"]);
            //货主设置
            this.View.Model.SetValue("FOwnerTypeId", ownerTypeValue, row);
            // Written before the keeper rule below, so the row owner always matches the header
            // afterwards.
            this.View.Model.SetValue("FOwnerId", ownerValue, row);
            //保管者设置
            if (ownerValue == stockOrgValue && ownerType == "BD_OwnerOrg")
            {
                // Example: header owner 100001 with type "BD_OwnerOrg" and stock org 100001 gives
                // a keeper of that org, with keeper type editable and keeper locked. Both ids
                // being 0 also counts as equal.
                this.View.Model.SetValue("FKeeperTypeId", "BD_KeeperOrg", row);
                this.View.Model.SetValue("FKeeperId", stockOrgValue, row);
                this.View.GetFieldEditor("FKeeperTypeId", row).Enabled = true;
                this.View.GetFieldEditor("FKeeperId", row).Enabled = false;
            }
            else
            {
                // In the other case, only the keeper type is locked, and the row's keeper values
                // are not changed.
                this.View.GetFieldEditor("FKeeperTypeId", row).Enabled = false;
            }
        }

        /// <summary>
        /// 设置明细行的货主，保管者，保管者是否动态
        /// </summary>
        /// <param name="newOwerValue"></param>
        private void SetKeeperTypeAndKeeper(string newOwerValue)
        {
            // Compares the new owner as a string with the stock org id as a string, for example
            // "100001" against "100001"; a missing stock org becomes "0".
            var ownerTypeValue = this.View.Model.GetValue("FOwnerTypeIdHead");
            string ownerType = "";
            if (ownerTypeValue != null)
            {
                ownerType = Convert.ToString(ownerTypeValue);
            }

            long stockOrgValue = 0;
            var sStockOrgValue = this.View.Model.GetValue("FStockOrgId") as DynamicObject;
            stockOrgValue = sStockOrgValue == null ? 0 : Convert.ToInt64(sStockOrgValue["Id"]);
            //库存组织的字符串形式(将库存组织ID转化成字符串)
            string sSettleOrgID = Convert.ToString(stockOrgValue);

            int rows = this.View.Model.GetEntryRowCount("FEntity");
            // Matching owner: each row copies the header owner type and the new owner, and its
            // keeper type is unlocked; keeper values are left alone.
            if (newOwerValue == sSettleOrgID && ownerType == "BD_OwnerOrg")
            {
                for (int i = 0; i < rows; i++)
                {
                    this.View.Model.SetValue("FOwnerTypeId", ownerTypeValue, i);
                    this.View.Model.SetValue("FOwnerId", newOwerValue, i);
                    this.View.GetFieldEditor("FKeeperTypeId", i).Enabled = true;
                }
            }
            else
            {
                // Any other owner: each row's keeper type is forced to "BD_KeeperOrg" and its
                // keeper to the stock org id, and both are locked.
                for (int i = 0; i < rows; i++)
                {
                    this.View.Model.SetValue("FOwnerTypeId", ownerTypeValue, i);
                    this.View.Model.SetValue("FOwnerId", newOwerValue, i);
                    this.View.Model.SetValue("FKeeperTypeId", "BD_KeeperOrg", i);
                    this.View.Model.SetValue("FKeeperId", sSettleOrgID, i);

                    this.View.GetFieldEditor("FKeeperTypeId", i).Enabled = false;
                    this.View.GetFieldEditor("FKeeperId", i).Enabled = false;
                }
            }
        }

        /// <summary>
        /// 设置保管者是否可编辑
        /// </summary>
        /// <param name="newKeeperTypeId"></param>
        /// <param name="row"></param>
        private void SetKeeperValue(string newKeeperTypeId, int row)
        {
            // The exact, case-sensitive "BD_KeeperOrg" locks the keeper; any other type, including
            // empty, unlocks it.
            if (newKeeperTypeId == "BD_KeeperOrg")
            {
                this.View.GetFieldEditor("FKeeperId", row).Enabled = false;
            }
            else
            {
                this.View.GetFieldEditor("FKeeperId", row).Enabled = true;
            }
        }

        /// <summary>
        /// 仓库过滤：按当前行仓库状态的类型过滤可选仓库
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="filter"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool GetStockFieldFilter(string fieldKey, out string filter, int row)
        {
            // Returns true only when a non-empty filter was built; a blank key yields false and an
            // empty filter.
            filter = "";
            if (string.IsNullOrWhiteSpace(fieldKey))
            {
                return false;
            }
            string keyU = fieldKey.ToUpperInvariant();
            switch (keyU)
            {
                case "FSTOCKID":
                    string statusNumber = string.Empty;
                    // Uses the stock status number on this row; with no status the number is
                    // empty, and the lookup searches for an empty number.
                    DynamicObject stockStatus = this.View.Model.GetValue("FStockStatusId", row) as DynamicObject;
                    statusNumber = (stockStatus == null) ? "" : Convert.ToString(stockStatus["Number"]);
                    List<SelectorItemInfo> selectorItemInfoList = new List<SelectorItemInfo>();
                    selectorItemInfoList.Add(new SelectorItemInfo("FType"));
                    // Single quotes in the number are doubled so the value stays inside its SQL
                    // string literal.
                    QueryBuilderParemeter qp = new QueryBuilderParemeter
                    {
                        FormId = "BD_StockStatus",
                        FilterClauseWihtKey = string.Format("FNumber='{0}'", statusNumber.Replace("'", "''")),
                        SelectItems = selectorItemInfoList
                    };
                    DynamicObjectCollection sCollection = QueryServiceHelper.GetDynamicObjectCollection(this.Context, qp);
                    if (sCollection.Count > 0)
                    {
                        var sValue = sCollection[0];
                        // Matches stocks whose status-type text contains the found type. Example:
                        // type 0 gives FSTOCKSTATUSTYPE LIKE '%0%', so any stock listing 0 among
                        // its types qualifies. Fixed conditions on forbid and document status are
                        // added.
                        filter = string.Format(" FFORBIDSTATUS='A' AND FDOCUMENTSTATUS='C' AND FSTOCKSTATUSTYPE LIKE '%{0}%'", sValue["FType"]);
                    }
                    break;
                default:
                    break;
            }
            // No matching status leaves the filter empty, so false is returned and the list stays
            // unfiltered.
            return !string.IsNullOrWhiteSpace(filter);
        }
        private void SetKPTypeAndKPAfterSave()
        {
            string tempValue = string.Empty;
            // Document status is read into tempValue before the editability pass.
            var documentStatusValue = this.View.Model.GetValue("FDocumentStatus");
            if (documentStatusValue != null)
            {
                tempValue = Convert.ToString(documentStatusValue);
            }

            var ownerTypeValue = this.View.Model.GetValue("FOwnerTypeIdHead");
            string ownerType = "";
            if (ownerTypeValue != null)
            {
                ownerType = Convert.ToString(ownerTypeValue);
            }

            long ownerValue = 0;
            var sOwnerValue = this.View.Model.GetValue("FOwnerIdHead") as DynamicObject;
            ownerValue = sOwnerValue == null ? 0 : Convert.ToInt64(sOwnerValue["Id"]);

            long stockOrgValue = 0;
            var sStockOrgValue = this.View.Model.GetValue("FStockOrgId") as DynamicObject;
            stockOrgValue = sStockOrgValue == null ? 0 : Convert.ToInt64(sStockOrgValue["Id"]);

            int rows = this.View.Model.GetEntryRowCount("FEntity");
            //货主为库存组织且类型为组织时，保管者类别可编辑
            if (ownerValue == stockOrgValue && ownerType == "BD_OwnerOrg")
            {
                for (int i = 0; i < rows; i++)
                {
                    this.View.GetFieldEditor("FKeeperTypeId", i).Enabled = true;
                    this.View.GetFieldEditor("FKeeperId", i).Enabled = false;
                }
            }
            else
            {
                for (int i = 0; i < rows; i++)
                {
                    this.View.GetFieldEditor("FKeeperTypeId", i).Enabled = false;
                    this.View.GetFieldEditor("FKeeperId", i).Enabled = false;
                }
            }
        }

        #region 根据仓库及其他相关字段带出来仓库状态，当改变仓库的时候，根据过滤带出来合格的仓库状态
        /// <summary>
        /// 根据仓库及其他相关字段带出来仓库状态  只携带默认状态，稍后携带出相应所有的仓库状态
        /// </summary>
        /// <param name="sStockStatus"></param>
        /// <param name="newStockValue"></param>
        /// <param name="row"></param>
        /// <param name="stockStatusType"></param>
        private void TakeDefaultStockStatus(string sStockStatus, long newStockValue, int row, string stockStatusType)
        {
            // Two lookups in sequence: the stock's default status id, then that status's type. If
            // the stock is not found, the id stays 0 and the second lookup uses 0.
            List<SelectorItemInfo> sStockSelectorItemInfoList = new List<SelectorItemInfo>();
            sStockSelectorItemInfoList.Add(new SelectorItemInfo("FDefStockStatusId"));
            QueryBuilderParemeter sStockQp = new QueryBuilderParemeter
            {
                FormId = "BD_STOCK",
                FilterClauseWihtKey = string.Format("FStockId={0}", newStockValue),
                SelectItems = sStockSelectorItemInfoList
            };
            DynamicObjectCollection collection = QueryServiceHelper.GetDynamicObjectCollection(this.Context, sStockQp);
            long stockStatusId = 0;
            if (collection.Count > 0)
            {
                DynamicObject tempValue = collection[0];
                // Index 0 is the only selected column, FDefStockStatusId.
                stockStatusId = Convert.ToInt64(tempValue[0]);
            }

            List<SelectorItemInfo> selectorItemInfoList = new List<SelectorItemInfo>();
            selectorItemInfoList.Add(new SelectorItemInfo("FType"));
            QueryBuilderParemeter qp = new QueryBuilderParemeter
            {
                FormId = "BD_StockStatus",
                FilterClauseWihtKey = string.Format("FStockStatusId={0}", stockStatusId),
                SelectItems = selectorItemInfoList
            };
            // With no status found, the type stays empty, so it can only match an empty requested
            // type.
            DynamicObjectCollection stockStatusCollection = QueryServiceHelper.GetDynamicObjectCollection(this.Context, qp);
            string statusTypeValue = "";
            if (stockStatusCollection.Count > 0)
            {
                DynamicObject tempValue = stockStatusCollection[0];
                statusTypeValue = Convert.ToString(tempValue[0]);
            }
            var sValue = this.View.Model.GetValue(sStockStatus, row) as DynamicObject;
            //如果关联仓库且仓库状态未赋值才进行赋值
            if (statusTypeValue == stockStatusType && sValue == null)
            {
                // Writes only when the default status has the requested type and the row has no
                // status yet, so a user's choice is never overwritten.
                this.View.Model.SetValue(sStockStatus, stockStatusId, row);
            }
        }
        /// <summary>
        /// 仓库状态过滤
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="filter"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool GetStockStatusFieldFilter(string fieldKey, out string filter, int row)
        {
            filter = "";
            if (string.IsNullOrWhiteSpace(fieldKey))
            {
                return false;
            }
            // Without a stock on the row, no filter is built and false is returned.
            var sValue = this.View.Model.GetValue("FStockId", row) as DynamicObject;
            if (sValue != null)
            {
                List<SelectorItemInfo> selectorItemInfoList = new List<SelectorItemInfo>();
                selectorItemInfoList.Add(new SelectorItemInfo("FStockStatusType"));
                QueryBuilderParemeter qp = new QueryBuilderParemeter
                {
                    FormId = "BD_STOCK",
                    FilterClauseWihtKey = string.Format("FStockId={0}", sValue["Id"]),
                    SelectItems = selectorItemInfoList
                };
                DynamicObjectCollection sCollection = QueryServiceHelper.GetDynamicObjectCollection(this.Context, qp);
                var stockStatusType = "";
                if (sCollection != null)
                {
                    var sTempValue = sCollection[0];
                    stockStatusType = Convert.ToString(sTempValue["FStockStatusType"]);
                }
                // The stock's stored type list is placed inside IN; for example, a stored "0,1"
                // yields " FType IN (0,1)".
                filter = string.Format(" FType IN ({0})", stockStatusType);
            }
            return !string.IsNullOrWhiteSpace(filter);
        }
        #endregion

        /// <summary>
        /// 生产日期
        /// </summary>
        /// <param name="rowIndex"></param>
        private void SetProductDate(int rowIndex)
        {
            // Returns early when the row has no material, leaving the production date untouched.
            DynamicObject materialId = this.View.Model.GetValue("FMaterialID", rowIndex) as DynamicObject;
            if (materialId == null)
            {
                return;
            }
            // Reads the first entry of the material's stock sub-collection, which carries the
            // shelf-life flag.
            materialId = (materialId["MaterialStock"] as DynamicObjectCollection)[0] as DynamicObject;
            if (Convert.ToBoolean(materialId["IsKFPeriod"]))
            {
                //b)物料属性中开启了“开启保质期管理”，则默认等于当前日期，用户可修改
                this.View.Model.SetValue("FPRODUCEDATE", DateTime.Today, rowIndex);
            }
            else
            {
                //c）物料属性中未开启“开启保质期管理”，则置为空
                this.View.Model.SetValue("FPRODUCEDATE", null, rowIndex);
            }
            // Runs the production date's update service for this row after either branch, so rules
            // bound to that field see the new value.
            this.View.InvokeFieldUpdateService("FPRODUCEDATE", rowIndex);
        }
        #endregion
    }
}
