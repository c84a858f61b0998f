/*
 * Drives an adjust-price plan bill. Each row of the FEntity plan table picks a material range,
 * material group range or material type range from the header price list (FPriceListIdHead), and
 * the matching price-list entries are copied into the FADJUSTPRICERESULT table as before/after
 * value pairs. A result row is tied to its plan row by an adjust number: FAjustNo on the plan row
 * equals FAdjustNo on each of its result rows, and GenerateAdjustNo creates that number. A lookup
 * pick passes through BeforeF7Select, which records the plan row in iRow and restricts the lookup,
 * and then AfterF7Select, which builds the result rows; a typed code reaches the same kind of
 * builders through DataChanged. The three bIsSet... flags are cleared during F7 handling so that
 * the by-code branches of DataChanged stay idle, and a change to a plan row's adjust type, method
 * or range recalculates the after prices of its result rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Metadata.QueryElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;

using Kingdee.BOS.ServiceHelper;
using IxbeNo.SCM.Purchase.Business.PlugIn;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Business.PlugIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using IxbeNo.SCM.Business;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 配送调价方案插件
    /// </summary>
    [Description("配送调价方案单据插件")]
    public class ReceAdjustPriceEdit : AbstractCYBillPlugIn
    {
        #region fields
        /// <summary>
        /// Index of the FEntity plan row whose lookup is open. BeforeF7Select sets it, and
        /// AfterF7Select, GenerateAdjustNo and the row builders read it, so it must be set before
        /// any of them runs.
        /// </summary>
        int iRow;
        /// <summary>
        /// While true, a change to FFROMMATERIALID in DataChanged builds result rows from the typed
        /// code. AfterF7Select clears it before it builds rows from a lookup and sets it back to
        /// true when it ends.
        /// </summary>
        bool bIsSetMatValueByNumber = true;
        /// <summary>
        /// Plays the same role for FFROMMATTYPEID. AfterF7Select clears it but does not restore it;
        /// the FFROMMATTYPEID branch of DataChanged sets it back to true each time that branch
        /// runs.
        /// </summary>
        bool bIsSetMatTypeValueByNumber = true;
        /// <summary>
        /// Plays the same role for FFROMMATGROUPID. AfterF7Select sets it back to true when it
        /// ends.
        /// </summary>
        bool bIsSetMatGroupValueByNumber = true;
        /// <summary>
        /// Decimal scale for FAdjustRange, read from the field's configured FieldScale and capped
        /// at 10. AfterCreateNewData sets it first, and the percentage branch of
        /// SetAdjRangePrecision refreshes it and applies it to a row.
        /// </summary>
        private Int16 sPrecision;
        #endregion

        #region override
        /// <summary>
        /// 新增时
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewData(EventArgs e)
        {
            // The base handler runs first so the new bill data exists before the temporary plan
            // row is added below.
            base.AfterCreateNewData(e);
            // 新增时自动新增一行
            this.Model.CreateNewEntryRow("FEntity");
            // 初始化调价幅度小数精度
            int iRowSums = this.View.Model.GetEntryRowCount("FEntity");
            // The field editor is fetched by row index, so the temporary row created above is what
            // makes this lookup possible. Index count - 1 is that new row.
            DecimalFieldAppearance appeartoqty =
                   this.View.GetFieldEditor<DecimalFieldEditor>("FAdjustRange", iRowSums - 1).ControlAppearance;
            // Example: a field configured with scale 12 yields 12 here, and the check below lowers
            // it to 10 before it warns the user.
            sPrecision = Convert.ToInt16(appeartoqty.Field.FieldScale);
            if (sPrecision > 10)
            {
                sPrecision = 10;

                this.View.ShowNotificationMessage("调价幅度字段的小数精度最大不可以超过10，请在BOS IDE里重新配置！");
            }
            // 新增行删除，用于后台操作，前台控制界面刷新
            this.Model.DeleteEntryRow("FEntity", iRowSums - 1);
        }

        /// <summary>
        /// 数据绑定后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // Reapplies per-row UI state that is not stored with the data. For each plan row this
            // sets the after-date editors of its result rows and the scale of FAdjustRange.
            int iRowSums = this.View.Model.GetEntryRowCount("FEntity");
            for (int iRow = 0; iRow < iRowSums; iRow++)
            {
                SetAfterEffDate(iRow);

                // 设置调价幅度小数精度
                SetAdjRangePrecision(iRow);
            }

            // Toolbar visibility depends only on header values, so it runs once after the row
            // loop.
            SetEffectButtonVisiable();

            // Locks or unlocks the fields of the result rows from the document status and
            // FPaObject, once all rows are bound.
            SetAfterMatAndType();
        }

        public override void AfterUpdateViewState(EventArgs e)
        {
            // Runs on every view-state refresh, so tbButton keeps following the organization's
            // system parameter.
            SetEffectButtonVisiable();

            base.AfterUpdateViewState(e);
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            // The sales organization scopes the system parameter; when no organization is chosen,
            // the lookup uses id 0.
            DynamicObject org = View.Model.GetValue("FSaleOrgId") as DynamicObject;
            long iOrgId = (org == null) ? 0 : Convert.ToInt64(org["Id"]);
            // Reads AdjustEffectWithoutClick for that organization from the
            // DE_SCMS_SystemParameter set and converts it to a bool.
            bool bAdjustEffectWithoutClick = Convert.ToBoolean(SystemParameterServiceHelper.GetParamter(this.Context,
                    iOrgId, 0, "DE_SCMS_SystemParameter",
                    "AdjustEffectWithoutClick"));

            // Only STATUSCONVERT is handled. The operation code is upper-cased first, so its
            // casing does not matter.
            switch (e.Operation.Operation.ToUpperInvariant())
            {
                case "STATUSCONVERT":
                    // The result message is turned on only when the operation succeeded and the
                    // parameter is on. In every other case the operation result is left as it came
                    // in.
                    if (!e.OperationResult.IsSuccess || !bAdjustEffectWithoutClick)
                        break;
                    else
                    {
                        e.OperationResult.IsShowMessage = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// 删除分录行前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeDeleteRow(BeforeDeleteRowEventArgs e)
        {
            // Deleting a plan row also deletes every result row that carries its adjust number, so
            // no result rows are left without their plan row. A plan row with a blank FAjustNo
            // owns no result rows and is deleted without touching that table.
            switch (e.EntityKey)
            {
                case "FEntity":
                    string sAjustNo = Convert.ToString(this.View.Model.GetValue("FAjustNo", e.Row));
                    if (string.IsNullOrWhiteSpace(sAjustNo))
                        return;

                    int iRowSums1 = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT");
                    int iTemp = 0;
                    for (int iRowSumsTemp1 = 0; iRowSumsTemp1 < iRowSums1; iRowSumsTemp1++)
                    {
                        // Each deletion moves the later rows up by one, so the index is reduced by
                        // iTemp, the number deleted so far. Example: with the number on result
                        // rows 1 and 2, row 1 is deleted at step 1, the other row moves to index
                        // 1, and step 2 reaches it as 2 - 1.
                        string sAdjustNo = this.GetFieldValue("FAdjustNo", iRowSumsTemp1 - iTemp);
                        if (sAjustNo == sAdjustNo)
                        {
                            this.Model.DeleteEntryRow("FADJUSTPRICERESULT", iRowSumsTemp1 - iTemp);
                            iTemp++;
                        }
                    }
                    break;
            }
        }
        #endregion

        #region event
        /// <summary>
        /// F7选择前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // Saved for AfterF7Select, which reads this field to know which plan row the selection
            // belongs to.
            iRow = e.Row;
            string filter;
            // Only the three keys below get a filter; a lookup on any other field opens unchanged.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FFROMMATERIALID":
                case "FFROMMATTYPEID":
                case "FPRICELISTIDHEAD":
                    // A built filter is joined with AND onto any filter the lookup already has, so
                    // existing restrictions are kept.
                    if (GetFieldFilter(e.FieldKey, out filter))
                    {
                        if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                            e.ListFilterParameter.Filter = filter;
                        else
                            e.ListFilterParameter.Filter = e.ListFilterParameter.Filter + " AND " + filter;
                    }
                    else
                    {
                        // GetFieldFilter returns false when it cannot build a filter, for example
                        // for the material keys when no price list, or one with no entries, is
                        // chosen. The lookup is then cancelled rather than opened without a
                        // filter.
                        e.Cancel = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// 批量填充前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            string filter;
            // Applies the same restrictions when a code is typed instead of picked, so the typed
            // code is matched against the same limited set. Unlike BeforeF7Select, nothing is
            // cancelled when no filter can be built.
            switch (e.BaseDataFieldKey.ToUpperInvariant())
            {
                case "FFROMMATERIALID":
                case "FMATERIALTYPEID":
                case "FPRICELISTIDHEAD":
                    if (GetFieldFilter(e.BaseDataFieldKey, out filter))
                    {
                        if (string.IsNullOrEmpty(e.Filter))
                            e.Filter = filter;
                        else
                            e.Filter = e.Filter + " AND " + filter;
                    }
                    break;
            }
        }

        /// <summary>
        /// F7选择后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterF7Select(AfterF7SelectEventArgs e)
        {
            #region 物料

            // Each branch chooses between a first build and a rebuild. A plan row without FAjustNo
            // gets a new number and new result rows. A row that already has a number first loses
            // its old result rows and then gets new ones under the same number.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FFROMMATERIALID":
                    string sAjustNoFromMat = GetFieldValue("FAjustNo", iRow);
                    if (string.IsNullOrWhiteSpace(sAjustNoFromMat))
                    {
                        // Cleared before the build so the FFROMMATERIALID branch of DataChanged
                        // does not also run the by-code fill for this row.
                        bIsSetMatValueByNumber = false;

                        AdjustPriceByMaterial(e);
                    }
                    else
                    {
                        // Returns the index of the first deleted result row, or -1 when no row
                        // carried this number.
                        int iTemp = DeleteResultRowByAdjustNo(sAjustNoFromMat);

                        bIsSetMatValueByNumber = false;

                        AdjustPriceByMaterialModify(e, sAjustNoFromMat, iTemp);
                    }

                    break;
                #endregion
                #region 物料组
                case "FFROMMATGROUPID":
                    string sAjustNoFromMatGroup = GetFieldValue("FAjustNo", iRow);
                    if (string.IsNullOrWhiteSpace(sAjustNoFromMatGroup))
                    {
                        // Cleared for the same reason as the material flag, before the group rows
                        // are built.
                        bIsSetMatGroupValueByNumber = false;

                        AdjustPriceByMaterialGroup(e);
                    }
                    else
                    {
                        int iTemp = DeleteResultRowByAdjustNo(sAjustNoFromMatGroup);

                        bIsSetMatGroupValueByNumber = false;

                        AdjustPriceByMaterialGroupModify(e, sAjustNoFromMatGroup, iTemp);
                    }
                    break;
                #endregion
                #region 物料类型
                case "FFROMMATTYPEID":
                    string sAjustNoFromMatType = GetFieldValue("FAjustNo", iRow);
                    if (string.IsNullOrWhiteSpace(sAjustNoFromMatType))
                    {
                        bIsSetMatTypeValueByNumber = false;

                        AdjustPriceByMaterialType(e);
                    }
                    else
                    {
                        // For material types the returned index is used:
                        // AdjustPriceByMatTypeModify inserts the new result rows starting there,
                        // so they take the place of the removed block.
                        int iTemp = DeleteResultRowByAdjustNo(sAjustNoFromMatType);

                        bIsSetMatTypeValueByNumber = false;

                        AdjustPriceByMatTypeModify(e, sAjustNoFromMatType, iTemp);
                    }

                    break;
            }
            #endregion
            // The material and group flags are set back here for the next typed change; the type
            // flag is set back inside DataChanged instead.
            bIsSetMatValueByNumber = true;
            bIsSetMatGroupValueByNumber = true;
        }

        /// <summary>
        /// 创建分录行
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            base.AfterCreateNewEntryRow(e);
            // Only plan rows get a default adjust type; the entity key is compared in upper case.
            if (e.Entity.Key.ToUpperInvariant() == "FENTITY")
            {
                SetDefaultAdjustType(e.Row);
            }
        }
        #endregion

        #region 处理
        /// <summary>
        /// 设置【生效】按钮可见
        /// </summary>
        private void SetEffectButtonVisiable()
        {
            // tbButton is visible exactly when FAdjustEffectWithoutClick is false for the bill's
            // sales organization (id 0 when none is chosen).
            DynamicObject org = View.Model.GetValue("FSaleOrgId") as DynamicObject;
            long iOrgId = (org == null) ? 0 : Convert.ToInt64(org["Id"]);
            bool bAdjustEffectWithoutClick = CommonServiceHelper.GetSystemParamValue<bool>(this.Context, iOrgId,
                                "DE_SCMS_SystemParameter",
                                "FAdjustEffectWithoutClick", true);
            View.GetMainBarItem("tbButton").Visible = !bAdjustEffectWithoutClick;
        }

        /// <summary>
        /// 获取模型字段值
        /// </summary>
        /// <param name="key">字段Key</param>
        /// <param name="row">行</param>
        /// <returns></returns>
        private string GetFieldValue(string key, int row)
        {
            // Reads a row-level field and turns null into an empty string, so callers can compare
            // the result or test it for blank without their own null checks.
            object oValue = this.View.Model.GetValue(key, row);
            string sValue = "";
            if (oValue != null)
            {
                sValue = Convert.ToString(oValue);
            }

            return sValue;
        }

        /// <summary>
        /// 获取模型字段值
        /// </summary>
        /// <param name="key">字段Key</param>
        /// <returns></returns>
        private string GetFieldValue(string key)
        {
            // Header-level counterpart of the row overload above; null also comes back as an empty
            // string.
            string sValue = "";
            object oValue = this.View.Model.GetValue(key);
            if (oValue != null)
            {
                sValue = oValue.ToString();
            }

            return sValue;
        }

        /// <summary>
        /// 字段值Change之后
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // Field keys are compared in upper case. Changes to plan-table fields (adjust type,
            // method, range, material ranges) regenerate or recalculate result rows. FAFTERPRICE,
            // FAFTERDOWNPRICE and FTAXRATE are result-row fields, so for them e.Row is a
            // result-row index.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FPRICELISTIDHEAD":
                    // A new price list makes every plan and result row stale, so both tables are
                    // cleared and a blank plan row is added.
                    DeleteEntrys();
                    break;

                case "FADJUSTEFFPER":
                    // Toggling the per-row effective-date checkbox enables or disables the
                    // after-date editors of this plan row's result rows.
                    SetAfterEffDate(e.Row);
                    break;

                case "FADJUSTTYPE":
                    // Type, method and range together decide the after price, so a change to any
                    // one of them recalculates all result rows of this plan row.
                    CalculateAfterPrice(e.Row);
                    break;

                case "FADJUSTMETHOD":
                    CalculateAfterPrice(e.Row);
                    // The method also decides the scale of FAdjustRange: the currency's price
                    // digits for a fixed amount, the configured scale for a percentage.
                    SetAdjRangePrecision(e.Row);
                    break;

                case "FADJUSTRANGE":
                    CalculateAfterPrice(e.Row);
                    break;

                case "FAFTERPRICE":
                    // After price and down price keep the rule down price <= after price, so
                    // lowering the after price pulls the down price down with it. Example: an
                    // after price of 40 with a down price of 60 sets the down price to 40.
                    SetAfterDownPrice(e.Row);
                    break;

                case "FAFTERDOWNPRICE":
                    // Raising the down price pushes the after price up instead. Example: a down
                    // price of 60 with an after price of 50 sets the after price to 60.
                    SetAfterPrice(e.Row);
                    break;
                case "FFROMMATERIALID":
                    // A material change resets the range scale and the default adjust type before
                    // any result rows are built.
                    SetAdjRangePrecision(e.Row);
                    SetDefaultAdjustType(e.Row);
                    // False while AfterF7Select is handling a lookup, because that path builds its
                    // own rows.
                    if (bIsSetMatValueByNumber)
                    {
                        string sAjustNoFromMat = GetFieldValue("FAjustNo", e.Row);
                        if (string.IsNullOrWhiteSpace(sAjustNoFromMat))
                        {
                            SetMaterialByNumber(e.Row, e.NewValue);
                        }
                        else
                        {
                            // The old result rows are removed first so the rebuild under the same
                            // number does not leave duplicate rows.
                            int iTemp = DeleteResultRowByAdjustNo(sAjustNoFromMat);
                            SetMaterialByNumberModify(e.Row, e.NewValue, sAjustNoFromMat, iTemp);
                        }
                    }
                    break;
                case "FFROMMATGROUPID":
                    SetAdjRangePrecision(e.Row);
                    // Same first-build or rebuild choice as for materials, keyed on the group.
                    if (bIsSetMatGroupValueByNumber)
                    {
                        string sAjustNoFromMatGroup = GetFieldValue("FAjustNo", e.Row);
                        if (string.IsNullOrWhiteSpace(sAjustNoFromMatGroup))
                        {
                            SetMaterialGroupByNumber(e.Row, e.NewValue);
                        }
                        else
                        {
                            int iTemp = DeleteResultRowByAdjustNo(sAjustNoFromMatGroup);
                            SetMaterialGroupByNumberModify(e.Row, e.NewValue, sAjustNoFromMatGroup, iTemp);
                        }
                    }
                    break;
                case "FFROMMATTYPEID":
                    SetAdjRangePrecision(e.Row);
                    if (bIsSetMatTypeValueByNumber)
                    {
                        string sAjustNoFromMatType = GetFieldValue("FAjustNo", e.Row);
                        if (string.IsNullOrWhiteSpace(sAjustNoFromMatType))
                        {
                            SetMatTypeByNumber(e.Row, e.NewValue);
                        }
                        else
                        {
                            int iTemp = DeleteResultRowByAdjustNo( sAjustNoFromMatType);
                            SetMatTypeByNumberModify(e.Row, e.NewValue, sAjustNoFromMatType, iTemp);
                        }
                    }
                    // Sets back the type flag that AfterF7Select cleared. This runs on every
                    // FFROMMATTYPEID change, even when the by-code fill was skipped.
                    bIsSetMatTypeValueByNumber = true;
                    break;
                case "FTAXRATE":
                    // e.NewValue is the new tax rate in percent, for example 13 for 13%.
                    SetAfterPriceOrTaxPrice(e.Row, Convert.ToDecimal(e.NewValue));
                    break;
            }
        }
        #endregion

        #region method
        /// <summary>
        /// 将某次调价的方案前方案后重置为空
        /// </summary>
        /// <param name="sAjustNo">调价单号，TJFNxxxx</param>
        /// <returns>返回被删除的第一行行索引</returns>
        private int DeleteResultRowByAdjustNo(string sAjustNo)
        {
            // Removes every FADJUSTPRICERESULT row whose FAdjustNo equals sAjustNo. It returns the
            // index of the first match in the table as it was on entry, or -1 if no row matched.
            int iRowSums1 = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT");
            int iLine = -1;

            int iTemp = 0;
            string sAdjustNoResult = "";
            for (int iRowSumsTemp1 = 0; iRowSumsTemp1 < iRowSums1; iRowSumsTemp1++)
            {
                sAdjustNoResult = GetFieldValue("FAdjustNo", iRowSumsTemp1);
                // The first match is found before any row has been deleted, because the first
                // deletion happens in the same step. So iLine is an index in the table as it was
                // on entry.
                if (sAjustNo == sAdjustNoResult && iLine == -1)
                {
                    iLine = iRowSumsTemp1;
                }
                // Deletions move later rows up, so the row to test is iRowSumsTemp1 - iTemp.
                // Example: matches at 1 and 2 delete row 1 at step 1 (iTemp becomes 1), and step 2
                // reaches the second match at index 1; the method returns 1.
                sAdjustNoResult = GetFieldValue("FAdjustNo", iRowSumsTemp1 - iTemp);
                if (sAjustNo == sAdjustNoResult)
                {
                    this.Model.DeleteEntryRow("FADJUSTPRICERESULT", iRowSumsTemp1 - iTemp);
                    iTemp++;
                }
            }

            return iLine;
        }

        /// <summary>
        /// 获取过滤条件
        /// </summary>
        /// <param name="sFieldKey">字段Key</param>
        /// <param name="filter">过滤条件</param>
        /// <returns>是否成功</returns>
        private bool GetFieldFilter(string sFieldKey, out string filter)
        {
            // Builds a SQL-style filter fragment for a lookup and returns true only when the
            // fragment is non-empty; false means no filter could be built.
            filter = "";
            if (string.IsNullOrWhiteSpace(sFieldKey))
                return false;

            // The price list head is read as a loaded object, so its entry collection is filtered
            // here in memory.
            DynamicObject docPriceListHead = View.Model.GetValue("FPriceListIdHead") as DynamicObject;
            string sPriceListNo = (docPriceListHead == null) ? "" : Convert.ToString(docPriceListHead["Id"]);

            switch (sFieldKey.ToUpperInvariant())
            {
                # region 物料 - 从售价表中取
                case "FFROMMATERIALID":
                    {
                        // No price list, or one with no entries, leaves the filter empty, and the
                        // method then returns false.
                        DynamicObjectCollection docPriceListEntryCol = (docPriceListHead == null) ? null : docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;
                        if (docPriceListEntryCol != null && docPriceListEntryCol.Count > 0)
                        {
                            string sNumbers = "";
                            
                            DateTime dtNow = TimeServiceHelper.GetSystemDateTime(this.Context);
                            // Converting to the short date string and back drops the time of day,
                            // so an entry that expires today still qualifies.
                            DateTime dtNowNew = Convert.ToDateTime(dtNow.ToShortDateString());

                            // Only entries that have not expired and whose ForbidStatus and
                            // RowAuditStatus are both 'A' qualify; they are taken in Seq order.
                            var data = from p in docPriceListEntryCol
                                       where Convert.ToDateTime(p["ExpiryDate"]) >= dtNowNew
                                        && Convert.ToString(p["ForbidStatus"]) == "A"
                                        && Convert.ToString(p["RowAuditStatus"]) == "A"
                                       orderby Convert.ToInt32(p["Seq"])
                                       select p;
                            List<DynamicObject> dyPriceLists = data.ToList();

                            foreach (var item in dyPriceLists)
                            {
                                string sID = Convert.ToString(item["MaterialId_Id"]);
                                // Builds a comma-separated list of material ids. Example: ids 101
                                // and 205 give '101,205,', and once the trailing comma is cut the
                                // filter is ' FMATERIALID IN (101,205)  '.
                                sNumbers = sNumbers + sID + ",";
                            }

                            if (!string.IsNullOrWhiteSpace(sNumbers))
                            {
                                sNumbers = sNumbers.Substring(0, sNumbers.Length - 1);
                                filter = string.Format(" FMATERIALID IN ({0})  ", sNumbers);
                            }
                            else
                            {
                                // When no entry qualifies, a filter that matches no id is still
                                // returned, so the lookup opens empty instead of being cancelled.
                                filter = " FMATERIALID IN ('')";
                            }
                        }
                        break;
                    }
                #endregion

                #region 物料类型
                case "FFROMMATTYPEID":
                    {
                        DynamicObjectCollection docPriceListEntryCol = (docPriceListHead == null) ? null : docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;
                        if (docPriceListEntryCol != null && docPriceListEntryCol.Count > 0)
                        {
                            string sNumbers = "";

                            // Material types are matched on the bill date FDate rather than today,
                            // inclusive at both ends, and no status check is applied.
                            DateTime dtDate = Convert.ToDateTime(this.View.Model.GetValue("FDate"));

                            for (int i = 0; i < docPriceListEntryCol.Count; i++)
                            {
                                DateTime dtEffective = Convert.ToDateTime(docPriceListEntryCol[i]["EffectiveDate"]);
                                DateTime dtExpiry = Convert.ToDateTime(docPriceListEntryCol[i]["ExpiryDate"]);

                                if (dtDate >= dtEffective && dtDate <= dtExpiry)
                                {
                                    sNumbers = sNumbers + docPriceListEntryCol[i]["MaterialTypeId_Id"] + ",";
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(sNumbers))
                            {
                                sNumbers = sNumbers.Substring(0, sNumbers.Length - 1);
                                // Example: type ids 7 and 9 give ' FCATEGORYID IN (7,9)'.
                                filter = string.Format(" FCATEGORYID IN ({0})", sNumbers);
                            }
                            else
                            {
                                filter = " FCATEGORYID IN ('')";
                            }
                        }

                        break;
                    }
                #endregion

                #region 售价表 - 取可用
                case "FPRICELISTIDHEAD":
                    long salesOrgId = 0;
                    DynamicObject org = View.Model.GetValue("FSaleOrgId") as DynamicObject;
                    if (org != null)
                    {
                        salesOrgId = Convert.ToInt64(org["Id"]);
                    }
                    // Price lists are limited to those created by the bill's sales organization
                    // and with ForbidStatus 'A'; without an organization the id is 0. This branch
                    // always yields a non-empty filter.
                    filter = string.Format(" FCreateOrgId = {0} AND FForbidStatus = '{1}' ", salesOrgId, "A");
                    break;
                #endregion
            }

            return !string.IsNullOrWhiteSpace(filter);
        }

        /// <summary>
        /// 设置行生效日期
        /// </summary>
        /// <param name="iEntryRow"></param>
        private void SetAfterEffDate(int iEntryRow)
        {
            // The FAdjustEffPer checkbox on the plan row decides whether the after effective and
            // expiry dates of its result rows can be edited.
            bool bEnable = Convert.ToBoolean(this.View.Model.GetValue("FAdjustEffPer", iEntryRow));

            string sAjustNo = GetFieldValue("FAjustNo", iEntryRow);
            // A plan row without an adjust number owns no result rows, so there is nothing to
            // toggle.
            if (string.IsNullOrWhiteSpace(sAjustNo))
                return;

            int iRowSums = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT");
            for (int iRowSumsTemp = 0; iRowSumsTemp < iRowSums; iRowSumsTemp++)
            {
                string sAdjustNo = GetFieldValue("FAdjustNo", iRowSumsTemp);
                // Only result rows whose FAdjustNo matches are changed; the result rows of other
                // plan rows keep their state.
                if (sAjustNo.Equals(sAdjustNo) && bEnable != false)
                {
                    this.View.GetFieldEditor("FAfterEffDate", iRowSumsTemp).Enabled = true;
                    this.View.GetFieldEditor("FAfterUnEffDate", iRowSumsTemp).Enabled = true;
                }
                else if (sAjustNo.Equals(sAdjustNo) && bEnable == false)
                {
                    this.View.GetFieldEditor("FAfterEffDate", iRowSumsTemp).Enabled = false;
                    this.View.GetFieldEditor("FAfterUnEffDate", iRowSumsTemp).Enabled = false;
                }
            }
        }

        /// <summary>
        /// 设置行物料类型
        /// </summary>
        private void SetAfterMatAndType()
        {
            // The document status and FPaObject decide the lock state of every result row.
            // Document statuses other than 'A', 'D' and 'Z', and FPaObject values other than 'A'
            // and 'B', leave all editors as they are.
            string sDocumentStatus = GetFieldValue("FDocumentStatus");
            string sObject = GetFieldValue("FPaObject");

            int iRowSums = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT");
            for (int iRowSumsTemp = 0; iRowSumsTemp < iRowSums; iRowSumsTemp++)
            {
                string sAdjustNo = GetFieldValue("FAdjustNo", iRowSumsTemp);
                // Rows generated under an adjust number keep their copied material, unit,
                // auxiliary property, quantity and lot read-only.
                if (!string.IsNullOrWhiteSpace(sAdjustNo) && sObject == "A")
                {
                    if (sDocumentStatus == "A" || sDocumentStatus == "D" || sDocumentStatus == "Z")
                    {
                        this.View.GetFieldEditor("FMaterialId", iRowSumsTemp).Enabled = false;
                        this.View.GetFieldEditor("FMatUnitId", iRowSumsTemp).Enabled = false;
                        this.View.GetFieldEditor("FAuxPropId", iRowSumsTemp).Enabled = false;
                        this.View.GetFieldEditor("FToQty", iRowSumsTemp).Enabled = false;
                        this.View.GetFieldEditor("FLot", iRowSumsTemp).Enabled = false;
                    }
                }
                else if (string.IsNullOrWhiteSpace(sAdjustNo) && sObject == "A")
                {
                    // Rows without an adjust number get material, unit and quantity opened for
                    // input; auxiliary property and lot are left as they are.
                    if (sDocumentStatus == "A" || sDocumentStatus == "D" || sDocumentStatus == "Z")
                    {
                        this.View.GetFieldEditor("FMaterialId", iRowSumsTemp).Enabled = true;
                        this.View.GetFieldEditor("FMatUnitId", iRowSumsTemp).Enabled = true;
                        this.View.GetFieldEditor("FToQty", iRowSumsTemp).Enabled = true;
                    }
                }
                else if (!string.IsNullOrWhiteSpace(sAdjustNo) && sObject == "B")
                {
                    // With FPaObject 'B' the material editor is not touched here; only unit,
                    // auxiliary property and quantity are locked.
                    if (sDocumentStatus == "A" || sDocumentStatus == "D" || sDocumentStatus == "Z")
                    {
                        this.View.GetFieldEditor("FMatUnitId", iRowSumsTemp).Enabled = false;
                        this.View.GetFieldEditor("FAuxPropId", iRowSumsTemp).Enabled = false;
                        this.View.GetFieldEditor("FToQty", iRowSumsTemp).Enabled = false;
                    }
                }
                else if (string.IsNullOrWhiteSpace(sAdjustNo) && sObject == "B")
                {
                    if (sDocumentStatus == "A" || sDocumentStatus == "D" || sDocumentStatus == "Z")
                    {
                        // With FPaObject 'B', rows without an adjust number get only unit and
                        // quantity opened.
                        this.View.GetFieldEditor("FMatUnitId", iRowSumsTemp).Enabled = true;
                        this.View.GetFieldEditor("FToQty", iRowSumsTemp).Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// 设置均价与降档底价
        /// </summary>
        /// <param name="iEntryRow">行</param>
        private void SetAfterPriceAndDownPrice(int iEntryRow)
        {
            //调价范围
            string sAdjustType = GetFieldValue("FAdjustType", iEntryRow);
            string sAjustNo = GetFieldValue("FAjustNo", iEntryRow);
            if (string.IsNullOrWhiteSpace(sAjustNo))
                return;

            int iRowSums = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT");
            for (int iRowSumsTemp = 0; iRowSumsTemp < iRowSums; iRowSumsTemp++)
            {
                string sAdjustNo = GetFieldValue("FAdjustNo", iRowSumsTemp);
                if (sAjustNo == sAdjustNo && sAdjustType == "0")
                {
                    this.View.GetFieldEditor("FAfterPrice", iRowSumsTemp).Enabled = true;
                    this.View.GetFieldEditor("FAfterDownPrice", iRowSumsTemp).Enabled = false;
                }
                else if (sAjustNo == sAdjustNo && sAdjustType == "1")
                {
                    this.View.GetFieldEditor("FAfterPrice", iRowSumsTemp).Enabled = false;
                    this.View.GetFieldEditor("FAfterDownPrice", iRowSumsTemp).Enabled = true;
                }
            }
        }

        /// <summary>
        /// 设置默认更新类型
        /// </summary>
        /// <param name="row"></param>
        private void SetDefaultAdjustType(int row)
        {
            // In CalculateAfterPrice, type 2 works from the tax-inclusive price and type 0 from
            // the tax-exclusive price, so the default follows whether the price list includes tax.
            if (priceListIsIncludedTax())
            {
                this.Model.SetValue("FAdjustType", 2, row);
            }
            else
            {
                this.Model.SetValue("FAdjustType", 0, row);
            }
        }

        /// <summary>
        /// 设置 含税单价和不含税单价的可编辑性
        /// </summary>
        private void setFieldPriceOrTaxPriceEnable()
        {
            if (priceListIsIncludedTax())
            {
                ((IDynamicFormView)this.View).GetControl("FAfterPrice").Enabled = false;
                ((IDynamicFormView)this.View).GetControl("FAfterTaxPrice").Enabled = true;
            }
            else
            {
                ((IDynamicFormView)this.View).GetControl("FAfterPrice").Enabled = true;
                ((IDynamicFormView)this.View).GetControl("FAfterTaxPrice").Enabled = false;
            }
        }

        /// <summary>
        /// 修改税率值时，联动计算不含税售价
        /// </summary>
        /// <param name="row"></param>
        /// <param name="dTaxRate"></param>
        private void SetAfterPriceOrTaxPrice(int row, decimal dTaxRate)
        {

            // The price on the side the price list is quoted in stays as it is, and the other
            // price is derived from it with the new rate.
            if (priceListIsIncludedTax())
            {
                decimal dAfterTaxPrice = Convert.ToDecimal(this.Model.GetValue("FAfterTaxPrice", row));
                // Example: a tax price of 113 at rate 13 gives 113 / 1.13 = 100.
                this.Model.SetValue("FAfterPrice", dAfterTaxPrice / (1 + dTaxRate / 100), row);
            }
            else
            {
                decimal dAfterPrice = Convert.ToDecimal(this.Model.GetValue("FAfterPrice", row));
                // Example: a price of 100 at rate 13 gives 100 * 1.13 = 113.
                this.Model.SetValue("FAfterTaxPrice", dAfterPrice * (1 + dTaxRate / 100), row);
            }
        }

        /// <summary>
        /// 售价表是否含税
        /// </summary>
        /// <returns></returns>
        private bool priceListIsIncludedTax()
        {
            // When no price list is chosen, the bill is treated as tax-exclusive.
            DynamicObject docPriceListHead = View.Model.GetValue("FPriceListIdHead") as DynamicObject;
            if (docPriceListHead == null)
                return false;

            bool isIncludedTax = Convert.ToBoolean(docPriceListHead["IsIncludedTax"]);
            return isIncludedTax;
        }

        /// <summary>
        /// 计算后价
        /// </summary>
        /// <param name="iEntryRow">行</param>
        private void CalculateAfterPrice(int iEntryRow)
        {
            //物料
            object oMat = this.Model.GetValue("FFROMMATERIALID", iEntryRow);
            // Without a material, material group or material type on the plan row there is nothing to recalculate.
            if (oMat == null && this.Model.GetValue("FFromMatGroupId", iEntryRow) == null
                && this.Model.GetValue("FFromMatTypeId", iEntryRow) == null)
            {
                return;
            }
            //调价范围
            string sAdjustType = this.View.Model.GetValue("FAdjustType", iEntryRow).ToString();
            //调价方式
            string sAdjustMethod = this.View.Model.GetValue("FAdjustMethod", iEntryRow).ToString();
            //调价幅度
            decimal deRange = new decimal(0);
            // Without a range value the adjustment is zero, so each after price is reset to its
            // before price (or to 0 when that is not positive).
            object oRange = this.View.Model.GetValue("FAdjustRange", iEntryRow);
            if (oRange != null)
            {
                deRange = Convert.ToDecimal(this.View.Model.GetValue("FAdjustRange", iEntryRow));
            }

            // Result rows are matched to this plan row by comparing this number with their
            // FAdjustNo.
            string sAjustNo = GetFieldValue("FAjustNo", iEntryRow);

            int iRowSums = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT");
            for (int iRowSumsTemp = 0; iRowSumsTemp < iRowSums; iRowSumsTemp++)
            {
                string sAdjustNo = GetFieldValue("FAdjustNo", iRowSumsTemp);
                #region 更新价格
                // Type 0 works on the tax-exclusive price, and method 0 adds the range as an
                // amount; the tax-inclusive after price is then derived from it. Example: before
                // 100, range 10 and rate 13 give an after price of 110 and a tax price of 110 *
                // 1.13 = 124.3.
                if (sAjustNo == sAdjustNo && sAdjustType == "0" && sAdjustMethod == "0")
                {
                    if (!string.IsNullOrWhiteSpace(sAdjustNo))
                    {
                        decimal deBeforePrice = Convert.ToDecimal(this.View.Model.GetValue("FBeforePrice", iRowSumsTemp));
                        decimal deAfterPrice = new decimal(0);
                        //固定调整
                        if (deBeforePrice + deRange > new decimal(0))
                        {
                            deAfterPrice = deBeforePrice + deRange;
                        }
                        // A sum of zero or less leaves the after price at 0, so this branch never
                        // writes a negative price. Example: before 100 with range -120 gives 0.
                        this.View.Model.SetValue("FAfterPrice", deAfterPrice, iRowSumsTemp);
                        decimal dTaxRate = Convert.ToDecimal(this.View.Model.GetValue("FTaxRate", iRowSumsTemp));
                        this.View.Model.SetValue("FAfterTaxPrice", deAfterPrice * (1 + dTaxRate / 100), iRowSumsTemp);
                    }
                }
                else if (sAjustNo == sAdjustNo && sAdjustType == "0" && sAdjustMethod == "1")
                {
                    decimal deBeforePrice = Convert.ToDecimal(this.View.Model.GetValue("FBeforePrice", iRowSumsTemp));
                    decimal deAfterPrice = new decimal(0);
                    // Method 1 treats the range as a percent of the before price. Example: before
                    // 200 with range -5 gives 200 + 200 * -5 / 100 = 190.
                    if (deBeforePrice + deBeforePrice * deRange / 100 > new decimal(0))
                    {
                        deAfterPrice = deBeforePrice + deBeforePrice * deRange / 100;
                    }
                    this.View.Model.SetValue("FAfterPrice", deAfterPrice, iRowSumsTemp);
                    decimal dTaxRate = Convert.ToDecimal(this.View.Model.GetValue("FTaxRate", iRowSumsTemp));
                    this.View.Model.SetValue("FAfterTaxPrice", deAfterPrice * (1 + dTaxRate / 100), iRowSumsTemp);
                }
                else if (sAjustNo == sAdjustNo && sAdjustType == "2" && sAdjustMethod == "0")
                {
                    if (!string.IsNullOrWhiteSpace(sAdjustNo))
                    {
                        // Type 2 starts from the tax-inclusive before price, and the tax-exclusive
                        // after price is divided back out. Example: before 113, range 10 and rate
                        // 13 give 123, and 123 / 1.13 is about 108.85.
                        decimal deBeforePrice = Convert.ToDecimal(this.View.Model.GetValue("FBeforeTaxPrice", iRowSumsTemp));
                        decimal deAfterPrice = new decimal(0);
                        //固定调整
                        if (deBeforePrice + deRange > new decimal(0))
                        {
                            deAfterPrice = deBeforePrice + deRange;
                        }
                        this.View.Model.SetValue("FAfterTaxPrice", deAfterPrice, iRowSumsTemp);
                        decimal dTaxRate = Convert.ToDecimal(this.View.Model.GetValue("FTaxRate", iRowSumsTemp));
                        this.View.Model.SetValue("FAfterPrice", deAfterPrice / (1 + dTaxRate / 100), iRowSumsTemp);
                    }
                }
                else if (sAjustNo == sAdjustNo && sAdjustType == "2" && sAdjustMethod == "1")
                {
                    // Example: before 113 with range 10 gives 113 + 11.3 = 124.3, and 124.3 / 1.13
                    // = 110 as the tax-exclusive price.
                    decimal deBeforePrice = Convert.ToDecimal(this.View.Model.GetValue("FBeforeTaxPrice", iRowSumsTemp));
                    decimal deAfterPrice = new decimal(0);
                    if (deBeforePrice + deBeforePrice * deRange / 100 > new decimal(0))
                    {
                        deAfterPrice = deBeforePrice + deBeforePrice * deRange / 100;
                    }
                    this.View.Model.SetValue("FAfterTaxPrice", deAfterPrice, iRowSumsTemp);
                    decimal dTaxRate = Convert.ToDecimal(this.View.Model.GetValue("FTaxRate", iRowSumsTemp));
                    this.View.Model.SetValue("FAfterPrice", deAfterPrice / (1 + dTaxRate / 100), iRowSumsTemp);
                }
                else if (sAjustNo == sAdjustNo && sAdjustType == "1" && sAdjustMethod == "0")
                {
                    // Type 1 changes only the down price and leaves the regular and tax prices as
                    // they are; a result at or below zero again becomes 0.
                    decimal deBeforePrice = Convert.ToDecimal(this.View.Model.GetValue("FBeforeDownPrice", iRowSumsTemp));
                    decimal deAfterPrice = new decimal(0);
                    //固定调整
                    if (deBeforePrice + deRange > new decimal(0))
                    {
                        deAfterPrice = deBeforePrice + deRange;
                    }
                    this.View.Model.SetValue("FAfterDownPrice", deAfterPrice, iRowSumsTemp);
                }
                else if (sAjustNo == sAdjustNo && sAdjustType == "1" && sAdjustMethod == "1")
                {
                    // Example: a down price of 80 with range -10 gives 80 - 8 = 72.
                    decimal deBeforePrice = Convert.ToDecimal(this.View.Model.GetValue("FBeforeDownPrice", iRowSumsTemp));
                    decimal deAfterPrice = new decimal(0);
                    if (deBeforePrice + deBeforePrice * deRange / 100 > new decimal(0))
                    {
                        deAfterPrice = deBeforePrice + deBeforePrice * deRange / 100;
                    }
                    this.View.Model.SetValue("FAfterDownPrice", deAfterPrice, iRowSumsTemp);
                }
                #endregion
            }

        }

        /// <summary>
        /// 设置降档底价
        /// </summary>
        private void SetAfterDownPrice(int iRow)
        {
            // Caps the down price at the after price on the given result row; nothing changes when
            // the down price is already lower or equal.
            decimal deAfterPrice = Convert.ToDecimal(this.View.Model.GetValue("FAfterPrice", iRow));
            decimal deAfterDownPrice = Convert.ToDecimal(this.View.Model.GetValue("FAfterDownPrice", iRow));
            if (deAfterDownPrice > deAfterPrice)
            {
                this.View.Model.SetValue("FAfterDownPrice", deAfterPrice, iRow);
            }
        }

        /// <summary>
        /// 设置调后价格
        /// </summary>
        private void SetAfterPrice(int iRow)
        {
            // Raises the after price to the down price on the given result row when the down price
            // is higher, keeping down price <= after price.
            decimal deAfterPrice = Convert.ToDecimal(this.View.Model.GetValue("FAfterPrice", iRow));
            decimal deAfterDownPrice = Convert.ToDecimal(this.View.Model.GetValue("FAfterDownPrice", iRow));
            if (deAfterDownPrice > deAfterPrice)
            {
                this.View.Model.SetValue("FAfterPrice", deAfterDownPrice, iRow);
            }
        }

        /// <summary>
        /// 按物料生成
        /// </summary>
        /// <param name="e"></param>
        private void AdjustPriceByMaterial(AfterF7SelectEventArgs e)
        {
            // A lookup closed with no selection leaves the plan row unchanged.
            int iRowCount = e.SelectRows.Count;
            if (iRowCount <= 0)
                return;

            //生成调价单号
            string sAdjustNo = GenerateAdjustNo();

            // The first and last selected rows become the from and to materials of the range.
            // Example: picks with ids 10, 20 and 30 store 10 and 30, and the middle pick still
            // gets result rows below.
            string sMaterialFromID = e.SelectRows[0].PrimaryKeyValue;
            string sMaterialToID = e.SelectRows[iRowCount - 1].PrimaryKeyValue;
            long iMaterialFromID = Convert.ToInt64(sMaterialFromID);
            long iMaterialToID = Convert.ToInt64(sMaterialToID);


            //修改此行单据体物料
            Entity entityHead = View.BusinessInfo.GetEntity("FEntity");
            // Values are written straight into the row objects, and only the plan row at position
            // iRow, found by counting, is changed.
            DynamicObjectCollection dyColEntity = this.View.Model.GetEntityDataObject(entityHead);
            int iRowTemp = 0;
            foreach (DynamicObject dyEntity in dyColEntity)
            {
                if (iRowTemp == iRow)
                {
                    dyEntity["AjustNo"] = sAdjustNo;
                    dyEntity["FromMaterialId_Id"] = iMaterialFromID;
                    dyEntity["ToMaterialId_Id"] = iMaterialToID;
                }
                iRowTemp++;
            }

            // Only the *_Id values were written, so LoadReferenceObject then loads the referenced
            // objects for those ids.
            DBServiceHelper.LoadReferenceObject(this.Context, dyColEntity.ToArray(), entityHead.DynamicObjectType, false);

            int iRowSums1 = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT");

            DynamicObject docPriceListHead = this.View.Model.GetValue("FPriceListIdHead") as DynamicObject;
            DynamicObjectCollection docPriceListEntry = docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;
            // Entries that expired before today, or whose ForbidStatus is not 'A', are dropped,
            // and the rest are taken in Seq order.
            DateTime dtNow = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(this.Context).ToShortDateString());
            var data = from p in docPriceListEntry
                       where (Convert.ToDateTime(p["ExpiryDate"]) >= dtNow
                        && Convert.ToString(p["ForbidStatus"]) == "A")
                       orderby Convert.ToInt32(p["Seq"])
                       select p;
            List<DynamicObject> dyPriceLists = data.ToList();

            Entity entity = View.BusinessInfo.GetEntity("FADJUSTPRICERESULT");
            DynamicObjectCollection dyCol = this.View.Model.GetEntityDataObject(entity);
            // Running row number: each created result row returns it increased by one, and that
            // value becomes the row's Seq.
            int iRowSumsTemp1 = iRowSums1;
            // Result rows follow the order of the selection and, within one material, the Seq
            // order of the price list; a material with several entries gets one row per entry.
            for (int i = 0; i < iRowCount; i++)
            {
                for (int j = 0; j < dyPriceLists.Count; j++)
                {
                    string sForbidStatus = Convert.ToString(dyPriceLists[j]["RowAuditStatus"]);
                    // Entries whose RowAuditStatus is not 'A' produce no row.
                    if (sForbidStatus != "A")
                        continue;

                    string sMatId = dyPriceLists[j]["MaterialId_Id"].ToString();
                    if (e.SelectRows[i].PrimaryKeyValue == sMatId)
                    {
                        iRowSumsTemp1 = CreatNewRowByMaterial(sAdjustNo, entity, dyCol, iRowSumsTemp1, dyPriceLists[j]);
                    }
                }
            }
            DBServiceHelper.LoadReferenceObject(this.Context, dyCol.ToArray(), entity.DynamicObjectType, false);

            // Removes adjust-plan entries with a blank adjust number before the view is refreshed.
            RemoveNoneValidRow();

            // Rows were added to the data objects directly, so the whole view is refreshed to show
            // them.
            this.View.UpdateView();
        }

        /// <summary>
        /// 按物料组生成
        /// </summary>
        /// <param name="e"></param>
        private void AdjustPriceByMaterialGroup(AfterF7SelectEventArgs e)
        {
            // Follows the same steps as AdjustPriceByMaterial, but matches on each price-list
            // entry's group id instead of its material id.
            int iRowCount = e.SelectRows.Count;
            if (iRowCount <= 0)
                return;

            //生成调价单号
            string sAdjustNo = GenerateAdjustNo();

            string sMaterialFromID = e.SelectRows[0].PrimaryKeyValue;
            string sMaterialToID = e.SelectRows[iRowCount - 1].PrimaryKeyValue;
            long iMaterialFromID = Convert.ToInt64(sMaterialFromID);
            long iMaterialToID = Convert.ToInt64(sMaterialToID);

            //修改此行单据体物料
            Entity entityHead = View.BusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection dyColEntity = this.View.Model.GetEntityDataObject(entityHead);
            int iRowTemp = 0;
            foreach (DynamicObject dyEntity in dyColEntity)
            {
                if (iRowTemp == iRow)
                {
                    dyEntity["AjustNo"] = sAdjustNo;
                    dyEntity["FromMatGroupId_Id"] = iMaterialFromID;
                    dyEntity["ToMatGroupId_Id"] = iMaterialToID;
                }
                iRowTemp++;
            }

            DBServiceHelper.LoadReferenceObject(this.Context, dyColEntity.ToArray(), entityHead.DynamicObjectType, false);

            int iRowSums1 = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT");

            DynamicObject docPriceListHead = this.View.Model.GetValue("FPriceListIdHead") as DynamicObject;
            DynamicObjectCollection docPriceListEntry = docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;

            DateTime dtNow = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(this.Context).ToShortDateString());
            var data = from p in docPriceListEntry
                       where (Convert.ToDateTime(p["ExpiryDate"]) >= dtNow
                       && Convert.ToString(p["ForbidStatus"]) == "A")
                       orderby Convert.ToInt32(p["Seq"])
                       select p;
            List<DynamicObject> dyPriceLists = data.ToList();

            Entity entity = View.BusinessInfo.GetEntity("FADJUSTPRICERESULT");
            DynamicObjectCollection dyCol = this.View.Model.GetEntityDataObject(entity);
            int iRowSumsTemp1 = iRowSums1;
            for (int i = 0; i < iRowCount; i++)
            {
                for (int j = 0; j < dyPriceLists.Count; j++)
                {
                    string sForbidStatus = Convert.ToString(dyPriceLists[j]["RowAuditStatus"]);
                    if (sForbidStatus != "A")
                        continue;

                    // Each entry's MaterialGroupId_Id is compared as text with the primary key of
                    // the selected row.
                    string sMatId = dyPriceLists[j]["MaterialGroupId_Id"].ToString();
                    if (e.SelectRows[i].PrimaryKeyValue == sMatId)
                    {
                        iRowSumsTemp1 = CreatNewRowByMaterialGroup(sAdjustNo, entity, dyCol, iRowSumsTemp1, dyPriceLists[j]);
                    }                   
                }
            }
            DBServiceHelper.LoadReferenceObject(this.Context, dyCol.ToArray(), entity.DynamicObjectType, false);

            DynamicObject docPriceAdjustHead = this.Model.DataObject;
            if (docPriceAdjustHead != null)
            {
                // Same cleanup as RemoveNoneValidRow, written inline: entries of
                // SCMS_ADJUSTPRICEPLAN with a blank AjustNo are removed.
                DynamicObjectCollection dyResultCol = docPriceAdjustHead["SCMS_ADJUSTPRICEPLAN"] as DynamicObjectCollection;
                if (dyResultCol != null && dyResultCol.Count > 0)
                {
                    int iRowSumsTemp = dyResultCol.Count;
                    // 倒叙删除行
                    for (int i = iRowSumsTemp - 1; i >= 0; i--)
                    {
                        // The walk runs from the end, so removing an item does not move the ones
                        // still to be visited.
                        DynamicObject dyResult = dyResultCol[i];
                        string sAdjustNoTemp = Convert.ToString(dyResult["AjustNo"]);
                        if (string.IsNullOrWhiteSpace(sAdjustNoTemp))
                        {
                            dyResultCol.Remove(dyResult);
                        }
                    }
                }
            }

            this.View.UpdateView();
        }

        /// <summary>
        /// 按物料类型生成
        /// </summary>
        /// <param name="e"></param>
        private void AdjustPriceByMaterialType(AfterF7SelectEventArgs e)
        {
            // Unlike the material and group builders, this one creates rows and values through the
            // model, with CreateNewEntryRow and SetValue, and it takes all price-list entries with
            // no date or status filter.
            int iRowCount = e.SelectRows.Count;
            if (iRowCount <= 0)
                return;

            //生成调价单号
            string sAjustNoType = GenerateAdjustNo();

            string sMaterialTypeFromID = e.SelectRows[0].PrimaryKeyValue;
            string sMaterialTypeToID = e.SelectRows[iRowCount - 1].PrimaryKeyValue;
            // If DataChanged is raised for FFROMMATTYPEID by these calls, the cleared type flag
            // makes that branch skip the by-code fill and sets the flag back.
            this.View.Model.SetValue("FAjustNo", sAjustNoType, iRow);
            this.View.Model.SetValue("FFromMatTypeId", sMaterialTypeFromID, iRow);
            this.View.Model.SetValue("FToMatTypeId", sMaterialTypeToID, iRow);

            int iRowSums1 = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT");

            DynamicObject docPriceListHead = this.View.Model.GetValue("FPriceListIdHead") as DynamicObject;
            DynamicObjectCollection docPriceListEntry = docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;
            for (int i = 0; i < iRowCount; i++)
            {
                for (int j = 0; j < docPriceListEntry.Count; j++)
                {
                    string sMatTypeId = docPriceListEntry[j]["MaterialTypeId_Id"].ToString();
                    if (e.SelectRows[i].PrimaryKeyValue == sMatTypeId)
                    {
                        // Each match appends a blank result row; its index is the new count minus
                        // one, and that row is then filled.
                        this.Model.CreateNewEntryRow("FADJUSTPRICERESULT");
                        int iRowSumsTemp1 = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT") - 1;
                        SetAdjustResultByMatType(sAjustNoType, j, docPriceListEntry, iRowSumsTemp1);
                    }
                }
            }
            // The selection list held by the event arguments is emptied once the rows have been
            // built.
            e.SelectRows.Clear();
        }

        /// <summary>
        /// 按物料修改 删除方案前方案后再重新生成
        /// </summary>
        /// <param name="e"></param>
        /// <param name="sAjustNo">重新生成的调价单号</param>
        /// <param name="iTemp">行索引</param>
        private void AdjustPriceByMaterialModify(AfterF7SelectEventArgs e, string sAjustNo, int iTemp)
        {
            // Rebuild path: DeleteResultRowByAdjustNo has already removed the old result rows, and
            // the new rows reuse sAjustNo.
            int iRowCount = e.SelectRows.Count;
            if (iRowCount <= 0)
                return;

            string sMaterialFromID = e.SelectRows[0].PrimaryKeyValue;
            string sMaterialToID = e.SelectRows[iRowCount - 1].PrimaryKeyValue;
            long iMaterialFromID = Convert.ToInt64(sMaterialFromID);
            long iMaterialToID = Convert.ToInt64(sMaterialToID);

            //修改此行单据体物料
            Entity entityHead = View.BusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection dyColEntity = this.View.Model.GetEntityDataObject(entityHead);
            string sAjustNoTemp = "";
            // Every plan row that carries sAjustNo gets the new from and to materials; rows are
            // found by number here, not by iRow.
            foreach (DynamicObject dyEntity in dyColEntity)
            {
                sAjustNoTemp = Convert.ToString(dyEntity["AjustNo"]);
                if (sAjustNoTemp == sAjustNo)
                {
                    dyEntity["FromMaterialId_Id"] = iMaterialFromID;
                    dyEntity["ToMaterialId_Id"] = iMaterialToID;
                }
            }

            DBServiceHelper.LoadReferenceObject(this.Context, dyColEntity.ToArray(), entityHead.DynamicObjectType, false);

            DynamicObject docPriceListHead = this.View.Model.GetValue("FPriceListIdHead") as DynamicObject;
            DynamicObjectCollection docPriceListEntry = docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;

            DateTime dtNow = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(this.Context).ToShortDateString());
            var data = from p in docPriceListEntry
                       where (Convert.ToDateTime(p["ExpiryDate"]) >= dtNow
                        && Convert.ToString(p["ForbidStatus"]) == "A")
                       orderby Convert.ToInt32(p["Seq"])
                       select p;
            List<DynamicObject> dyPriceLists = data.ToList();

            Entity entity = View.BusinessInfo.GetEntity("FADJUSTPRICERESULT");
            DynamicObjectCollection dyCol = this.View.Model.GetEntityDataObject(entity);
            // New rows are appended after the remaining result rows and numbered from the current
            // count.
            int iRowSumsTemp1 = dyCol.Count;
            for (int i = 0; i < iRowCount; i++)
            {
                for (int j = 0; j < dyPriceLists.Count; j++)
                {
                    string sMatId = dyPriceLists[j]["MaterialId_Id"].ToString();
                    if (e.SelectRows[i].PrimaryKeyValue == sMatId)
                    {
                        iRowSumsTemp1 = CreatNewRowByMaterial(sAjustNo, entity, dyCol, iRowSumsTemp1, dyPriceLists[j]);
                    }
                }
            }
            DBServiceHelper.LoadReferenceObject(this.Context, dyCol.ToArray(), entity.DynamicObjectType, false);

            RemoveNoneValidRow();

            this.View.UpdateView();
        }

        /// <summary>
        /// 按物料组修改 删除方案前方案后再重新生成
        /// </summary>
        /// <param name="e"></param>
        /// <param name="sAjustNo">重新生成的调价单号</param>
        /// <param name="iTemp">行索引</param>
        private void AdjustPriceByMaterialGroupModify(AfterF7SelectEventArgs e, string sAjustNo, int iTemp)
        {
            // Rebuild path for groups: it writes sAjustNo and the new group range to the plan row
            // at iRow, appends rows for matching entries, and removes blank-numbered plan entries
            // as the first-time group builder does.
            int iRowCount = e.SelectRows.Count;
            if (iRowCount <= 0)
                return;


            string sMaterialFromID = e.SelectRows[0].PrimaryKeyValue;
            string sMaterialToID = e.SelectRows[iRowCount - 1].PrimaryKeyValue;
            long iMaterialFromID = Convert.ToInt64(sMaterialFromID);
            long iMaterialToID = Convert.ToInt64(sMaterialToID);

            //修改此行单据体物料
            Entity entityHead = View.BusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection dyColEntity = this.View.Model.GetEntityDataObject(entityHead);
            int iRowTemp = 0;
            foreach (DynamicObject dyEntity in dyColEntity)
            {
                if (iRowTemp == iRow)
                {
                    dyEntity["AjustNo"] = sAjustNo;
                    dyEntity["FromMatGroupId_Id"] = iMaterialFromID;
                    dyEntity["ToMatGroupId_Id"] = iMaterialToID;
                }
                iRowTemp++;
            }

            DBServiceHelper.LoadReferenceObject(this.Context, dyColEntity.ToArray(), entityHead.DynamicObjectType, false);

            DynamicObject docPriceListHead = this.View.Model.GetValue("FPriceListIdHead") as DynamicObject;
            DynamicObjectCollection docPriceListEntry = docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;

            DateTime dtNow = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(this.Context).ToShortDateString());
            var data = from p in docPriceListEntry
                       where (Convert.ToDateTime(p["ExpiryDate"]) >= dtNow
                        && Convert.ToString(p["ForbidStatus"]) == "A")
                       orderby Convert.ToInt32(p["Seq"])
                       select p;
            List<DynamicObject> dyPriceLists = data.ToList();

            Entity entity = View.BusinessInfo.GetEntity("FADJUSTPRICERESULT");
            DynamicObjectCollection dyCol = this.View.Model.GetEntityDataObject(entity);
            int iRowSumsTemp1 = dyCol.Count;
            for (int i = 0; i < iRowCount; i++)
            {
                for (int j = 0; j < dyPriceLists.Count; j++)
                {
                    string sForbidStatus = Convert.ToString(dyPriceLists[j]["RowAuditStatus"]);
                    if (sForbidStatus != "A")
                        continue;

                    string sMatId = dyPriceLists[j]["MaterialGroupId_Id"].ToString();
                    if (e.SelectRows[i].PrimaryKeyValue == sMatId)
                    {
                        iRowSumsTemp1 = CreatNewRowByMaterialGroup(sAjustNo, entity, dyCol, iRowSumsTemp1,dyPriceLists[j]);
                    }
                }
            }
            DBServiceHelper.LoadReferenceObject(this.Context, dyCol.ToArray(), entity.DynamicObjectType, false);

            DynamicObject docPriceAdjustHead = this.Model.DataObject;
            if (docPriceAdjustHead != null)
            {
                DynamicObjectCollection dyResultCol = docPriceAdjustHead["SCMS_ADJUSTPRICEPLAN"] as DynamicObjectCollection;
                if (dyResultCol != null && dyResultCol.Count > 0)
                {
                    int iRowSumsTemp = dyResultCol.Count;
                    // 倒叙删除行
                    for (int i = iRowSumsTemp - 1; i >= 0; i--)
                    {
                        DynamicObject dyResult = dyResultCol[i];
                        string sAdjustNoTemp = Convert.ToString(dyResult["AjustNo"]);
                        if (string.IsNullOrWhiteSpace(sAdjustNoTemp))
                        {
                            dyResultCol.Remove(dyResult);
                        }
                    }
                }
            }

            this.View.UpdateView();
        }

        /// <summary>
        /// 按物料类型修改 删除方案前方案后再重新生成(已经删除过方案前方案后)
        /// </summary>
        /// <param name="e"></param>
        /// <param name="sAjustNoType">重新生成的调价单号</param>
        /// <param name="iTemp">行索引</param>
        private void AdjustPriceByMatTypeModify(AfterF7SelectEventArgs e, string sAjustNoType, int iTemp)
        {
            // Rebuild path for types; like the first-time type builder, it applies no date or
            // status filter to the price-list entries.
            int iRowCount = e.SelectRows.Count;
            if (iRowCount <= 0)
                return;

            string sMaterialTypeFromID = e.SelectRows[0].PrimaryKeyValue;
            string sMaterialTypeToID = e.SelectRows[iRowCount - 1].PrimaryKeyValue;
            this.View.Model.SetValue("FAjustNo", sAjustNoType, iRow);
            this.View.Model.SetValue("FFromMatTypeId", sMaterialTypeFromID, iRow);
            this.View.Model.SetValue("FToMatTypeId", sMaterialTypeToID, iRow);

            DynamicObject docPriceListHead = this.View.Model.GetValue("FPriceListIdHead") as DynamicObject;
            DynamicObjectCollection docPriceListEntry = docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;
            for (int i = 0; i < iRowCount; i++)
            {
                for (int j = 0; j < docPriceListEntry.Count; j++)
                {
                    string sMatTypeId = docPriceListEntry[j]["MaterialTypeId_Id"].ToString();
                    if (e.SelectRows[i].PrimaryKeyValue == sMatTypeId)
                    {
                        Entity entity = this.View.Model.BillBusinessInfo.GetEntity("FADJUSTPRICERESULT");
                        // Inserting at iTemp and then increasing it places the new rows in one
                        // block where the old block began. Example: old rows 3 to 5 removed gives
                        // iTemp 3, and two matches land at 3 and 4.
                        this.Model.CreateNewEntryRow(entity, iTemp);
                        SetAdjustResultByMatType(sAjustNoType, j, docPriceListEntry, iTemp);
                        iTemp++;
                    }
                }
            }
            e.SelectRows.Clear();
        }

        /// <summary>
        /// 删除所有单据体
        /// </summary>
        private void DeleteEntrys()
        {
            // 删除单据体数据
            this.Model.DeleteEntryData("FEntity");
            // Result rows are cleared together with plan rows, so no result row is left with an
            // adjust number that has no plan row.
            this.Model.DeleteEntryData("FADJUSTPRICERESULT");

            // A new blank plan row is added, and only the FEntity part of the view is refreshed.
            this.View.Model.CreateNewEntryRow("FEntity");
            this.View.UpdateView("FEntity");
        }

        /// <summary>
        /// 修改调价幅度小数精度
        /// </summary>
        private void SetAdjRangePrecision(int iRow)
        {
            // Method 0 adds the range as an amount, so it takes the currency's price digits as the
            // scale; other methods treat the range as a percentage and use the field's configured
            // scale capped at 10. Without a currency, or with currency id 0, the scale is left as
            // it is.
            string sAdjustMethod = GetFieldValue("FAdjustMethod", iRow);

            if (sAdjustMethod == "0")
            {
                DynamicObject docCurrency = (DynamicObject)this.View.Model.GetValue("FCurrencyId");
                if (docCurrency != null && docCurrency["Id"].ToString() != "0")
                {
                    // Example: a currency with PriceDigits 2 shows the range with two decimals.
                    Int16 sPrecision = Convert.ToInt16(docCurrency["PriceDigits"]);
                    this.View.GetFieldEditor<DecimalFieldEditor>("FAdjustRange", iRow).Scale = sPrecision;
                }
            }
            else
            {
                DynamicObject docCurrency = (DynamicObject)this.View.Model.GetValue("FCurrencyId");
                if (docCurrency != null && docCurrency["Id"].ToString() != "0")
                {
                    DecimalFieldAppearance appeartoqty =
                              this.View.GetFieldEditor<DecimalFieldEditor>("FAdjustRange", iRow).ControlAppearance;
                    // Updates the sPrecision field shared with AfterCreateNewData, which is then
                    // applied to this row.
                    sPrecision = Convert.ToInt16(appeartoqty.Field.FieldScale);
                    if (sPrecision > 10)
                    {
                        sPrecision = 10;
                    }
                    this.View.GetFieldEditor<DecimalFieldEditor>("FAdjustRange", iRow).Scale = sPrecision;
                }
            }
        }

        /// <summary>
        /// 物料编码修改触发自动填充
        /// </summary>
        /// <param name="iRow">行</param>
        private void SetMaterialByNumber(int iRow, object oNewValue)
        {
            // By-code fill for a single material. The new value becomes both ends of the range, a
            // new adjust number is stored on the plan row, and a result row is appended for each
            // matching price-list entry.
            if (bIsSetMatValueByNumber)
            {
                string sAjustNo = GenerateAdjustNo();
                string sMaterialID = "";
                // With a null value, no plan-row values are written and sMaterialID stays empty
                // for the match below.
                if (oNewValue != null)
                {
                    sMaterialID = oNewValue.ToString();
                    this.View.Model.SetValue("FAjustNo", sAjustNo, iRow);
                    this.View.Model.SetValue("FFromMaterialId", sMaterialID, iRow);
                    this.View.Model.SetValue("FToMaterialId", sMaterialID, iRow);
                }

                int iRowSums1 = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT");

                DynamicObject docPriceListHead = this.View.Model.GetValue("FPriceListIdHead") as DynamicObject;
                DynamicObjectCollection docPriceListEntry = docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;

                DateTime dtNow = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(this.Context).ToShortDateString());
                // Uses the same expiry-date and ForbidStatus filter as the lookup builder, in Seq
                // order.
                var data = from p in docPriceListEntry
                           where (Convert.ToDateTime(p["ExpiryDate"]) >= dtNow
                           && Convert.ToString(p["ForbidStatus"]) == "A")
                           orderby Convert.ToInt32(p["Seq"])
                           select p;
                List<DynamicObject> dyPriceLists = data.ToList();

                Entity entity = View.BusinessInfo.GetEntity("FADJUSTPRICERESULT");
                DynamicObjectCollection dyCol = this.View.Model.GetEntityDataObject(entity);
                // New rows are numbered on from the current count of result rows.
                int iRowSumsTemp = dyCol.Count;
                for (int j = 0; j < dyPriceLists.Count; j++)
                {
                    string sMatId = dyPriceLists[j]["MaterialId_Id"].ToString();
                    if (sMaterialID == sMatId)
                    {
                        iRowSumsTemp = CreatNewRowByMaterial(sAjustNo, entity, dyCol, iRowSumsTemp, dyPriceLists[j]);
                    }
                }
                DBServiceHelper.LoadReferenceObject(this.Context, dyCol.ToArray(), entity.DynamicObjectType, false);
                this.View.UpdateView();
            }
        }

        /// <summary>
        /// 物料组编码修改触发自动填充
        /// </summary>
        /// <param name="iRow">行</param>
        private void SetMaterialGroupByNumber(int iRow, object oNewValue)
        {
            // By-code fill for a single material group, with the same steps as SetMaterialByNumber
            // but matched on MaterialGroupId_Id.
            if (bIsSetMatGroupValueByNumber)
            {
                string sAjustNo = GenerateAdjustNo();
                string sMaterialGroupID = "";
                if (oNewValue != null)
                {
                    sMaterialGroupID = oNewValue.ToString();
                    this.View.Model.SetValue("FAjustNo", sAjustNo, iRow);
                    this.View.Model.SetValue("FFromMatGroupId", sMaterialGroupID, iRow);
                    this.View.Model.SetValue("FToMatGroupId", sMaterialGroupID, iRow);
                }

                int iRowSums1 = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT");

                DynamicObject docPriceListHead = this.View.Model.GetValue("FPriceListIdHead") as DynamicObject;
                DynamicObjectCollection docPriceListEntry = docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;

                DateTime dtNow = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(this.Context).ToShortDateString());
                var data = from p in docPriceListEntry
                           where (Convert.ToDateTime(p["ExpiryDate"]) >= dtNow
                           && Convert.ToString(p["ForbidStatus"]) == "A")
                           orderby Convert.ToInt32(p["Seq"])
                           select p;
                List<DynamicObject> dyPriceLists = data.ToList();

                Entity entity = View.BusinessInfo.GetEntity("FADJUSTPRICERESULT");
                DynamicObjectCollection dyCol = this.View.Model.GetEntityDataObject(entity);
                int iRowSumsTemp = dyCol.Count;
                for (int j = 0; j < dyPriceLists.Count; j++)
                {
                    string sMatId = dyPriceLists[j]["MaterialGroupId_Id"].ToString();
                    if (sMaterialGroupID == sMatId)
                    {
                        iRowSumsTemp = CreatNewRowByMaterialGroup(sAjustNo, entity, dyCol, iRowSumsTemp, dyPriceLists[j]);
                    }
                }
                DBServiceHelper.LoadReferenceObject(this.Context, dyCol.ToArray(), entity.DynamicObjectType, false);
                this.View.UpdateView();
            }
        }

        /// <summary>
        /// 物料类型编码修改触发自动填充
        /// </summary>
        /// <param name="iRow">行</param>
        private void SetMatTypeByNumber(int iRow, object oNewValue)
        {
            // By-code fill for a material type. Like the lookup type builder, it goes through
            // CreateNewEntryRow and SetValue and considers every price-list entry.
            if (bIsSetMatTypeValueByNumber)
            {
                string sAjustNoType = GenerateAdjustNo();
                string sMatTypeID = "";
                if (oNewValue != null)
                {
                    sMatTypeID = oNewValue.ToString();
                    this.View.Model.SetValue("FAjustNo", sAjustNoType, iRow);
                    this.View.Model.SetValue("FFromMatTypeId", sMatTypeID, iRow);
                    this.View.Model.SetValue("FToMatTypeId", sMatTypeID, iRow);
                }

                int iRowSums1 = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT");

                DynamicObject docPriceListHead = this.View.Model.GetValue("FPriceListIdHead") as DynamicObject;
                DynamicObjectCollection docPriceListEntry = docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;

                for (int j = 0; j < docPriceListEntry.Count; j++)
                {
                    string sMatTypeId = docPriceListEntry[j]["MaterialTypeId_Id"].ToString();
                    if (sMatTypeID == sMatTypeId)
                    {
                        this.Model.CreateNewEntryRow("FADJUSTPRICERESULT");
                        int iRowSumsTemp1 = this.View.Model.GetEntryRowCount("FADJUSTPRICERESULT") - 1;
                        SetAdjustResultByMatType(sAjustNoType, j, docPriceListEntry, iRowSumsTemp1);
                    }
                }
            }
        }

        /// <summary>
        /// 物料编码修改触发自动填充(在之前已经删掉了方案前方案后并给出了调价单号防止重新生成)
        /// </summary>
        /// <param name="iRow">行</param>
        private void SetMaterialByNumberModify(int iRow, object oNewValue, string sAjustNo, int iTemp)
        {
            // Rebuild by code: the caller has already removed the old result rows, so the existing
            // sAjustNo is written back instead of a new one.
            string sMaterialID = "";
            if (oNewValue != null)
            {
                sMaterialID = oNewValue.ToString();
                this.View.Model.SetValue("FAjustNo", sAjustNo, iRow);
                this.View.Model.SetValue("FFromMaterialId", sMaterialID, iRow);
                this.View.Model.SetValue("FToMaterialId", sMaterialID, iRow);
            }

            DynamicObject docPriceListHead = this.View.Model.GetValue("FPriceListIdHead") as DynamicObject;
            DynamicObjectCollection docPriceListEntry = docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;

            DateTime dtNow = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(this.Context).ToShortDateString());
            var data = from p in docPriceListEntry
                       where (Convert.ToDateTime(p["ExpiryDate"]) >= dtNow
                        && Convert.ToString(p["ForbidStatus"]) == "A")
                       orderby Convert.ToInt32(p["Seq"])
                       select p;
            List<DynamicObject> dyPriceLists = data.ToList();

            Entity entity = View.BusinessInfo.GetEntity("FADJUSTPRICERESULT");
            DynamicObjectCollection dyCol = this.View.Model.GetEntityDataObject(entity);
            int iRowSumsTemp = dyCol.Count;
            for (int j = 0; j < dyPriceLists.Count; j++)
            {
                string sMatId = dyPriceLists[j]["MaterialId_Id"].ToString();
                if (sMaterialID == sMatId)
                {
                    iRowSumsTemp = CreatNewRowByMaterial(sAjustNo, entity, dyCol, iRowSumsTemp, dyPriceLists[j]);
                }
            }
            DBServiceHelper.LoadReferenceObject(this.Context, dyCol.ToArray(), entity.DynamicObjectType, false);
            this.View.UpdateView();
        }

        /// <summary>
        /// 物料组编码修改触发自动填充(在之前已经删掉了方案前方案后并给出了调价单号防止重新生成)
        /// </summary>
        /// <param name="iRow">行</param>
        private void SetMaterialGroupByNumberModify(int iRow, object oNewValue, string sAjustNo, int iTemp)
        {
            // Group counterpart of SetMaterialByNumberModify: it reuses sAjustNo and appends rows
            // for entries whose group id matches.
            string sMaterialGroupID = "";
            if (oNewValue != null)
            {
                sMaterialGroupID = oNewValue.ToString();
                this.View.Model.SetValue("FAjustNo", sAjustNo, iRow);
                this.View.Model.SetValue("FToMatGroupId", sMaterialGroupID, iRow);
                this.View.Model.SetValue("FToMatGroupId", sMaterialGroupID, iRow);
            }

            DynamicObject docPriceListHead = this.View.Model.GetValue("FPriceListIdHead") as DynamicObject;
            DynamicObjectCollection docPriceListEntry = docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;

            DateTime dtNow = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(this.Context).ToShortDateString());
            var data = from p in docPriceListEntry
                       where (Convert.ToDateTime(p["ExpiryDate"]) >= dtNow
                        && Convert.ToString(p["ForbidStatus"]) == "A")
                       orderby Convert.ToInt32(p["Seq"])
                       select p;
            List<DynamicObject> dyPriceLists = data.ToList();

            Entity entity = View.BusinessInfo.GetEntity("FADJUSTPRICERESULT");
            DynamicObjectCollection dyCol = this.View.Model.GetEntityDataObject(entity);
            int iRowSumsTemp = dyCol.Count;
            for (int j = 0; j < dyPriceLists.Count; j++)
            {
                string sMatId = dyPriceLists[j]["MaterialGroupId_Id"].ToString();
                if (sMaterialGroupID == sMatId)
                {
                    iRowSumsTemp = CreatNewRowByMaterialGroup(sAjustNo, entity, dyCol, iRowSumsTemp,dyPriceLists[j]);
                }
            }
            DBServiceHelper.LoadReferenceObject(this.Context, dyCol.ToArray(), entity.DynamicObjectType, false);
            this.View.UpdateView();
        }

        /// <summary>
        /// 物料类型编码修改触发自动填充(在之前已经删掉了方案前方案后并给出了调价单号防止重新生成)
        /// </summary>
        /// <param name="iRow">行</param>
        private void SetMatTypeByNumberModify(int iRow, object oNewValue, string sAjustNo, int iTemp)
        {
            // Type counterpart: the new rows are inserted from iTemp onward, where the removed
            // block began, rather than appended.
            string sMatTypeID = "";
            if (oNewValue != null)
            {
                sMatTypeID = oNewValue.ToString();
                this.View.Model.SetValue("FAjustNo", sAjustNo, iRow);
                this.View.Model.SetValue("FFromMatTypeId", sMatTypeID, iRow);
                this.View.Model.SetValue("FToMatTypeId", sMatTypeID, iRow);
            }

            DynamicObject docPriceListHead = this.View.Model.GetValue("FPriceListIdHead") as DynamicObject;
            DynamicObjectCollection docPriceListEntry = docPriceListHead["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;

            for (int j = 0; j < docPriceListEntry.Count; j++)
            {
                string sMatTypeId = docPriceListEntry[j]["MaterialTypeId_Id"].ToString();
                if (sMatTypeID == sMatTypeId)
                {
                    Entity entity = this.View.Model.BillBusinessInfo.GetEntity("FADJUSTPRICERESULT");
                    this.Model.CreateNewEntryRow(entity, iTemp);
                    SetAdjustResultByMatType(sAjustNo, j, docPriceListEntry, iTemp);
                    iTemp++;
                }
            }
        }

        /// <summary>
        /// 生成调价单号，并且保证本次即将生成的调价单号再已经生成的方案前方案后中不被包含
        /// </summary>
        /// <returns></returns>
        private string GenerateAdjustNo()
        {
            // Collects the AjustNo values of the first N entries of SCMS_ADJUSTPRICEPLAN, N being
            // the FEntity row count, so a new number never repeats one of them.
            int iRowSums = this.View.Model.GetEntryRowCount("FEntity");
            DynamicObjectCollection docLinks = this.Model.DataObject["SCMS_ADJUSTPRICEPLAN"] as DynamicObjectCollection;
            List<string> liAdjustNos = new List<string>();
            for (int iRowTemp = 0; iRowTemp < iRowSums; iRowTemp++)
            {
                DynamicObject docLink = docLinks[iRowTemp];
                string sAdjustNoTemp = (docLink == null) ? "" : Convert.ToString(docLink["AjustNo"]);
                liAdjustNos.Add(sAdjustNoTemp);
            }
            
            
            // Candidates are 'TJFN00' followed by a counter that starts at the current plan row
            // index iRow. Example: iRow 2 with TJFN002 already taken tries TJFN003; iRow 12 starts
            // at TJFN0012.
            string sAjustNo = "TJFN00" + iRow;
            int i = iRow;
            // The loop stops at the first unused candidate; with N numbers in use it runs at most
            // N extra times.
            while (liAdjustNos.Contains(sAjustNo))
            {
                i++;
                sAjustNo = "TJFN00" + i;
            }

            return sAjustNo;
        }

        /// <summary>
        /// 按物料带出价格
        /// </summary>
        /// <param name="sAdjustNo">调价单号</param>
        /// <param name="j">行</param>
        /// <param name="docPriceListEntry">售价表信息</param>
        /// <param name="iRowSumsTemp1">行</param>
        private void SetAdjustResultByMaterial(string sAdjustNo, int j, List<DynamicObject> docPriceListEntry, int iRowSumsTemp1)
        {
            this.View.GetFieldEditor("FMaterialId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FMatUnitId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FAuxPropId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FToQty", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FLot", iRowSumsTemp1).Enabled = false;
            bool bEnable = Convert.ToBoolean(this.View.Model.GetValue("FAdjustEffPer", iRow));
            if (bEnable)
            {
                this.View.GetFieldEditor("FAfterEffDate", iRowSumsTemp1).Enabled = true;
                this.View.GetFieldEditor("FAfterUnEffDate", iRowSumsTemp1).Enabled = true;
            }
            else
            {
                this.View.GetFieldEditor("FAfterEffDate", iRowSumsTemp1).Enabled = false;
                this.View.GetFieldEditor("FAfterUnEffDate", iRowSumsTemp1).Enabled = false;
            }

            this.View.Model.SetValue("FAdjustNo", sAdjustNo, iRowSumsTemp1);
            this.View.Model.SetValue("FMaterialId", docPriceListEntry[j]["MaterialId_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FLot", docPriceListEntry[j]["Lot_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FMatUnitId", docPriceListEntry[j]["PriceUnitId_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FToQty", docPriceListEntry[j]["ToQty"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforePrice", docPriceListEntry[j]["Price"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterPrice", docPriceListEntry[j]["Price"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeDownPrice", docPriceListEntry[j]["DownPrice"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterDownPrice", docPriceListEntry[j]["DownPrice"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeTaxPrice", docPriceListEntry[j]["FTaxPrice"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterTaxPrice", docPriceListEntry[j]["FTaxPrice"], iRowSumsTemp1);
            this.View.Model.SetValue("FTaxRate", docPriceListEntry[j]["FTaxRate"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeEffDate", docPriceListEntry[j]["EffectiveDate"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterEffDate", docPriceListEntry[j]["EffectiveDate"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeUnEffDate", docPriceListEntry[j]["ExpiryDate"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterUnEffDate", docPriceListEntry[j]["ExpiryDate"], iRowSumsTemp1);
            DynamicObject docAux = docPriceListEntry[j]["AuxPropId"] as DynamicObject;
            if (docAux != null)
            {
                this.View.Model.SetValue("FAuxPropId", docPriceListEntry[j]["AuxPropId_Id"], iRowSumsTemp1);
            }
            //本次以及方案后分录的恢复
            if (Convert.ToString(docPriceListEntry[j]["ForbidStatus"]) == "A")
            {
                this.View.Model.SetValue("FUnEffective", (int)RestoreState.Available, iRowSumsTemp1);
            }
            else
            {
                this.View.Model.SetValue("FUnEffective", (int)RestoreState.NotAvailable, iRowSumsTemp1);
            }
        }

        /// <summary>
        /// 按物料创建价格调整方案分录行
        /// </summary>
        /// <param name="sAdjustNo">调价单号</param>
        /// <param name="entity">分录</param>
        /// <param name="objs">物料调价方案</param>
        /// <param name="iRowSumsTemp1">行</param>
        /// <param name="doDetail">售价列表信息明细</param>
        /// <returns>调价后售价方案表头中调价单明细的行数</returns>
        private int CreatNewRowByMaterial(string sAdjustNo, Entity entity, DynamicObjectCollection objs, int iRowSumsTemp1, DynamicObject doDetail)
        {
            // The editors are addressed by the index the new row will take, the current count, so
            // the copied material, unit, auxiliary property, quantity and lot stay read-only.
            this.View.GetFieldEditor("FMaterialId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FMatUnitId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FAuxPropId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FToQty", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FLot", iRowSumsTemp1).Enabled = false;
            // The after-date editors follow the FAdjustEffPer checkbox of the plan row at iRow.
            bool bEnable = Convert.ToBoolean(this.View.Model.GetValue("FAdjustEffPer", iRow));
            if (bEnable)
            {
                this.View.GetFieldEditor("FAfterEffDate", iRowSumsTemp1).Enabled = true;
                this.View.GetFieldEditor("FAfterUnEffDate", iRowSumsTemp1).Enabled = true;
            }
            else
            {
                this.View.GetFieldEditor("FAfterEffDate", iRowSumsTemp1).Enabled = false;
                this.View.GetFieldEditor("FAfterUnEffDate", iRowSumsTemp1).Enabled = false;
            }

            // The row is built as a data object and added to the collection rather than set
            // through Model.SetValue; the caller loads references and refreshes the view
            // afterwards.
            DynamicObject doResult = new DynamicObject(entity.DynamicObjectType);

            doResult["AdjustNo"] = sAdjustNo;
            doResult["MaterialId_Id"] = doDetail["MaterialId_Id"];
            doResult["Lot_Text"] = doDetail["Lot_Text"];
            doResult["Lot_Id"] = doDetail["Lot_Id"];
            doResult["MatUnitId_Id"] = doDetail["PriceUnitId_Id"];
            doResult["ToQty"] = doDetail["ToQty"];
            // Before and after values start out equal, so a new row shows no change until
            // CalculateAfterPrice runs or the user edits it.
            doResult["BeforePrice"] = doDetail["Price"];
            doResult["AfterPrice"] = doDetail["Price"];
            doResult["BeforeDownPrice"] = doDetail["DownPrice"];
            doResult["AfterDownPrice"] = doDetail["DownPrice"];
            doResult["BeforeTaxPrice"] = doDetail["FTaxPrice"];
            doResult["AfterTaxPrice"] = doDetail["FTaxPrice"];
            doResult["TaxRate"] = doDetail["FTaxRate"];
            doResult["BeforeEffDate"] = doDetail["EffectiveDate"];
            doResult["AfterEffDate"] = doDetail["EffectiveDate"];
            doResult["BeforeUnEffDate"] = doDetail["ExpiryDate"];
            doResult["AfterUnEffDate"] = doDetail["ExpiryDate"];
            // Seq is 1-based. With 4 existing rows, the new row has index 4 and Seq 5, and the
            // returned 5 is the next row's index.
            doResult["Seq"] = ++iRowSumsTemp1;
            DynamicObject docAux = doDetail["AuxPropId"] as DynamicObject;
            if (docAux != null)
            {
                doResult["AuxPropId_Id"] = doDetail["AuxPropId_Id"];
            }
            //本次新增行的恢复
            if (Convert.ToString(doDetail["ForbidStatus"]) == "A")
            {
                // The restore state follows the entry's ForbidStatus: 'A' maps to Available, and
                // any other value maps to NotAvailable.
                doResult["UnEffective"] = (int)RestoreState.Available;
            }
            else
            {
                doResult["UnEffective"] = (int)RestoreState.NotAvailable;
            }

            objs.Add(doResult);

            return iRowSumsTemp1;
        }

        /// <summary>
        /// 按物料组带出价格
        /// </summary>
        /// <param name="sAdjustNo">调价单号</param>
        /// <param name="j">行</param>
        /// <param name="docPriceListEntry">售价表信息</param>
        /// <param name="iRowSumsTemp1">行</param>
        private void SetAdjustResultByMaterialGroup(string sAdjustNo, int j, DynamicObjectCollection docPriceListEntry, int iRowSumsTemp1)
        {
            this.View.GetFieldEditor("FMaterialGroupId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FMatUnitId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FAuxPropId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FToQty", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FBomId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FLot", iRowSumsTemp1).Enabled = false;
            bool bEnable = Convert.ToBoolean(this.View.Model.GetValue("FAdjustEffPer", iRow));
            if (bEnable)
            {
                this.View.GetFieldEditor("FAfterEffDate", iRowSumsTemp1).Enabled = true;
                this.View.GetFieldEditor("FAfterUnEffDate", iRowSumsTemp1).Enabled = true;
            }
            else
            {
                this.View.GetFieldEditor("FAfterEffDate", iRowSumsTemp1).Enabled = false;
                this.View.GetFieldEditor("FAfterUnEffDate", iRowSumsTemp1).Enabled = false;
            }

            this.View.Model.SetValue("FAdjustNo", sAdjustNo, iRowSumsTemp1);
            this.View.Model.SetValue("FMaterialGroupId", docPriceListEntry[j]["MaterialGroupId_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FMaterialId", docPriceListEntry[j]["MaterialId_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FMatUnitId", docPriceListEntry[j]["UnitID_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FBomId", docPriceListEntry[j]["BomId_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FLot", docPriceListEntry[j]["Lot_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FToQty", docPriceListEntry[j]["ToQty"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforePrice", docPriceListEntry[j]["Price"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterPrice", docPriceListEntry[j]["Price"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeDownPrice", docPriceListEntry[j]["DownPrice"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterDownPrice", docPriceListEntry[j]["DownPrice"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeEffDate", docPriceListEntry[j]["EffectiveDate"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterEffDate", docPriceListEntry[j]["EffectiveDate"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeUnEffDate", docPriceListEntry[j]["ExpiryDate"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterUnEffDate", docPriceListEntry[j]["ExpiryDate"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeDefBaseDataO", docPriceListEntry[j]["DefBaseDataO_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterDefBaseDataO", docPriceListEntry[j]["DefBaseDataO_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeDefBaseDataT", docPriceListEntry[j]["DefBaseDataT_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterDefBaseDataT", docPriceListEntry[j]["DefBaseDataT_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeDefAssistantO", docPriceListEntry[j]["DefAssistantO_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterDefAssistantO", docPriceListEntry[j]["DefAssistantO_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeDefAssistantT", docPriceListEntry[j]["DefAssistantT_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterDefAssistantT", docPriceListEntry[j]["DefAssistantT_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeDefTextO", docPriceListEntry[j]["DefTextO"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterDefTextO", docPriceListEntry[j]["DefTextO"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeDefTextT", docPriceListEntry[j]["DefTextT"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterDefTextT", docPriceListEntry[j]["DefTextT"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeDefPriceO", docPriceListEntry[j]["DefaultPriceO"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterDefPriceO", docPriceListEntry[j]["DefaultPriceO"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeDefPriceT", docPriceListEntry[j]["DefaultPriceT"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterDefPriceT", docPriceListEntry[j]["DefaultPriceT"], iRowSumsTemp1);
            DynamicObject docAux = docPriceListEntry[j]["AuxPropId"] as DynamicObject;
            if (docAux != null)
            {
                this.View.Model.SetValue("FAuxPropId", docPriceListEntry[j]["AuxPropId_Id"], iRowSumsTemp1);
            }
            //本次以及方案后分录的恢复
            if (Convert.ToString(docPriceListEntry[j]["ForbidStatus"]) == "A")
            {
                this.View.Model.SetValue("FUnEffective", (int)RestoreState.Available, iRowSumsTemp1);
            }
            else
            {
                this.View.Model.SetValue("FUnEffective", (int)RestoreState.NotAvailable, iRowSumsTemp1);
            }
        }

        /// <summary>
        /// 按物料组创建价格调整方案分录行
        /// </summary>
        /// <param name="sAdjustNo">调价单号</param>
        /// <param name="entity">分录</param>
        /// <param name="objs">物料组调价方案</param>
        /// <param name="iRowSumsTemp1">行</param>
        /// <param name="doDetail">售价列表信息明细</param>
        /// <returns>调价后售价方案表头中调价单明细的行数</returns>
        private int CreatNewRowByMaterialGroup(string sAdjustNo, Entity entity, DynamicObjectCollection objs, int iRowSumsTemp1, DynamicObject doDetail)
        {
            // Group counterpart of CreatNewRowByMaterial. It also copies the BOM, the unit from
            // UnitID_Id, and the DefBaseData, DefAssistant, DefText and DefaultPrice values, each
            // into both its before and its after field.
            this.View.GetFieldEditor("FMaterialGroupId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FMatUnitId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FAuxPropId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FToQty", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FBomId", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FLot", iRowSumsTemp1).Enabled = false;
            bool bEnable = Convert.ToBoolean(this.View.Model.GetValue("FAdjustEffPer", iRow));
            if (bEnable)
            {
                this.View.GetFieldEditor("FAfterEffDate", iRowSumsTemp1).Enabled = true;
                this.View.GetFieldEditor("FAfterUnEffDate", iRowSumsTemp1).Enabled = true;
            }
            else
            {
                this.View.GetFieldEditor("FAfterEffDate", iRowSumsTemp1).Enabled = false;
                this.View.GetFieldEditor("FAfterUnEffDate", iRowSumsTemp1).Enabled = false;
            }

            DynamicObject doResult = new DynamicObject(entity.DynamicObjectType);

            doResult["AdjustNo"] = sAdjustNo;
            doResult["MaterialGroupId_Id"] = doDetail["MaterialGroupId_Id"];
            doResult["MaterialId_Id"] = doDetail["MaterialId_Id"];
            doResult["MatUnitId_Id"] = doDetail["UnitID_Id"];
            doResult["BomId_Id"] = doDetail["BomId_Id"];
            doResult["Lot_Id"] = doDetail["Lot_Id"];
            doResult["Lot_Text"] = doDetail["Lot_Text"];
            doResult["ToQty"] = doDetail["ToQty"];
            doResult["BeforePrice"] = doDetail["Price"];
            doResult["AfterPrice"] = doDetail["Price"];
            doResult["BeforeDownPrice"] = doDetail["DownPrice"];
            doResult["AfterDownPrice"] = doDetail["DownPrice"];
            doResult["BeforeEffDate"] = doDetail["EffectiveDate"];
            doResult["AfterEffDate"] = doDetail["EffectiveDate"];
            doResult["BeforeUnEffDate"] = doDetail["ExpiryDate"];
            doResult["AfterUnEffDate"] = doDetail["ExpiryDate"];
            doResult["BeforeDefBaseDataO_Id"] = doDetail["DefBaseDataO_Id"];
            doResult["AfterDefBaseDataO_Id"] = doDetail["DefBaseDataO_Id"];
            doResult["BeforeDefBaseDataT_Id"] = doDetail["DefBaseDataT_Id"];
            doResult["AfterDefBaseDataT_Id"] = doDetail["DefBaseDataT_Id"];
            doResult["BeforeDefAssistantO_Id"] = doDetail["DefAssistantO_Id"];
            doResult["AfterDefAssistantO_Id"] = doDetail["DefAssistantO_Id"];
            doResult["BeforeDefAssistantT_Id"] = doDetail["DefAssistantT_Id"];
            doResult["AfterDefAssistantT_Id"] = doDetail["DefAssistantT_Id"];
            doResult["BeforeDefTextO"] = doDetail["DefTextO"];
            doResult["AfterDefTextO"] = doDetail["DefTextO"];
            doResult["BeforeDefTextT"] = doDetail["DefTextT"];
            doResult["AfterDefTextT"] = doDetail["DefTextT"];
            doResult["BeforeDefPriceO"] = doDetail["DefaultPriceO"];
            doResult["AfterDefPriceO"] = doDetail["DefaultPriceO"];
            doResult["BeforeDefPriceT"] = doDetail["DefaultPriceT"];
            doResult["AfterDefPriceT"] = doDetail["DefaultPriceT"];
            // Same 1-based Seq and return value as in CreatNewRowByMaterial.
            doResult["Seq"] = ++iRowSumsTemp1;
            DynamicObject docAux = doDetail["AuxPropId"] as DynamicObject;
            if (docAux != null)
            {
                doResult["AuxPropId_Id"] = doDetail["AuxPropId_Id"];
            }
            //本次新增行的恢复
            if (Convert.ToString(doDetail["ForbidStatus"]) == "A")
            {
                doResult["UnEffective"] = (int)RestoreState.Available;
            }
            else
            {
                doResult["UnEffective"] = (int)RestoreState.NotAvailable;
            }

            objs.Add(doResult);

            return iRowSumsTemp1;
        }

        /// <summary>
        /// 按物料类型带出价格
        /// </summary>
        /// <param name="sAdjustTypeNo">调价单号</param>
        /// <param name="j">行</param>
        /// <param name="docPriceListEntry">售价表信息</param>
        /// <param name="iRowSumsTemp1">行</param>
        private void SetAdjustResultByMatType(string sAdjustTypeNo, int j, DynamicObjectCollection docPriceListEntry, int iRowSumsTemp1)
        {
            // Fills a result row that already exists in the model. Quantity and material type are
            // locked, the after dates follow the plan row's checkbox, and the before and after
            // prices and dates start out equal.
            this.View.GetFieldEditor("FToQty", iRowSumsTemp1).Enabled = false;
            this.View.GetFieldEditor("FMaterialTypeIdA", iRowSumsTemp1).Enabled = false;
            bool bEnable = Convert.ToBoolean(this.View.Model.GetValue("FAdjustEffPer", iRow));
            if (bEnable)
            {
                this.View.GetFieldEditor("FAfterEffDate", iRowSumsTemp1).Enabled = true;
                this.View.GetFieldEditor("FAfterUnEffDate", iRowSumsTemp1).Enabled = true;
            }
            else
            {
                this.View.GetFieldEditor("FAfterEffDate", iRowSumsTemp1).Enabled = false;
                this.View.GetFieldEditor("FAfterUnEffDate", iRowSumsTemp1).Enabled = false;
            }

            this.View.Model.SetValue("FAdjustNo", sAdjustTypeNo, iRowSumsTemp1);
            this.View.Model.SetValue("FMaterialTypeIdA", docPriceListEntry[j]["MaterialTypeId_Id"], iRowSumsTemp1);
            this.View.Model.SetValue("FToQty", docPriceListEntry[j]["ToQty"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforePrice", docPriceListEntry[j]["Price"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterPrice", docPriceListEntry[j]["Price"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeDownPrice", docPriceListEntry[j]["DownPrice"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterDownPrice", docPriceListEntry[j]["DownPrice"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeEffDate", docPriceListEntry[j]["EffectiveDate"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterEffDate", docPriceListEntry[j]["EffectiveDate"], iRowSumsTemp1);
            this.View.Model.SetValue("FBeforeUnEffDate", docPriceListEntry[j]["ExpiryDate"], iRowSumsTemp1);
            this.View.Model.SetValue("FAfterUnEffDate", docPriceListEntry[j]["ExpiryDate"], iRowSumsTemp1);
            //本次以及方案后分录的恢复
            if (Convert.ToString(docPriceListEntry[j]["ForbidStatus"]) == "A")
            {
                // The type builders pass entries that are not filtered on ForbidStatus, so both
                // restore states can occur here.
                this.View.Model.SetValue("FUnEffective", (int)RestoreState.Available, iRowSumsTemp1);
            }
            else
            {
                this.View.Model.SetValue("FUnEffective", (int)RestoreState.NotAvailable, iRowSumsTemp1);
            }
        }

        /// <summary>
        /// 删除调价单号为空的分录行
        /// </summary>
        private void RemoveNoneValidRow()
        {
            // Removes every SCMS_ADJUSTPRICEPLAN entry whose AjustNo is blank; nothing happens
            // when the data object or the collection is missing or empty.
            DynamicObject docPriceAdjustHead = this.Model.DataObject;
            if (docPriceAdjustHead != null)
            {
                DynamicObjectCollection dyResultCol = docPriceAdjustHead["SCMS_ADJUSTPRICEPLAN"] as DynamicObjectCollection;
                if (dyResultCol != null && dyResultCol.Count > 0)
                {
                    int iRowSumsTemp = dyResultCol.Count;
                    // 倒叙删除行
                    for (int i = iRowSumsTemp - 1; i >= 0; i--)
                    {
                        // Walking from the end keeps the lower indices valid while items are
                        // removed. Example: removing index 3 of 5 does not move indices 0 to 2,
                        // which are still to be visited.
                        DynamicObject dyResult = dyResultCol[i];
                        string sAdjustNoTemp = Convert.ToString(dyResult["AjustNo"]);
                        if (string.IsNullOrWhiteSpace(sAdjustNoTemp))
                        {
                            dyResultCol.Remove(dyResult);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
