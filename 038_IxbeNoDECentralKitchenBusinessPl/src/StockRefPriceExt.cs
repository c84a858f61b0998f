/*
 * Looks up reference prices for the detail rows of a bill and writes them back as reference price,
 * tax-inclusive price and tax rate, with a plug-in that starts the lookup when the bill is bound
 * or a pricing field changes. The change-event overload filters by field name and passes the
 * changed row to the row overload. The row overload reads the header stock organization and
 * disables the save and submit buttons. It then builds one PriceArgs holding a PriceDetailArg for
 * each qualifying row and makes a single call to PriceServiceHelper.GetDispatchPriceArray. The
 * returned list goes either to a caller-supplied handler or to a per-row write-back that converts
 * units, and a finally block re-enables the buttons. TryParse supplies the base-data values that
 * decide whether a row qualifies and that fill the stock filter.
 */
using Kingdee.BOS.Business.Bill.Service.Tax;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Args;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;



namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{

    /// <summary>
    /// 价格参考帮助类
    /// </summary>
    public static class StockRefPriceExt
    {
        /// <summary>
        /// Filter sent to the price service when a row has no price list. It is filled in order
        /// with the material's msterID, the header stock organization ID, the owner value, the
        /// stock's msterID and the lot master ID.
        /// </summary>
        const string WHERECLAUSEFORMAT = " FMATERIALID={0} and FSTOCKORGID={1} and FOWNERID={2} and FSTOCKID={3} and FLOT={4}";

        /// <summary>
        /// 设置字段的参考价格
        /// </summary>
        /// <param name="plugIn">插件</param>
        /// <param name="e">change事件</param>
        /// <param name="valueChangedFields">哪些字段的值改变了</param>
        /// <param name="headStockOrgKey">表头库存组织字段</param>
        /// <param name="detailEntryKey">需要设置价格的行体行ID</param>
        /// <param name="materialKey">材料字段</param>
        /// <param name="priceListKey">调价单</param>
        /// <param name="dateKey">日期字段</param>
        /// <param name="ownerKey">货主字段</param>
        /// <param name="stockKey">仓库</param>
        /// <param name="lotKey">批次</param>
        /// <param name="auxPropIdKey">辅助属性</param>
        /// <param name="detailBaseUnitQtyKey">基本单位数量</param>
        /// <param name="detailQtyKey">数量</param>
        /// <param name="detailReferencePrice">参考价格</param>
        /// <param name="detailFPRICEUNITIDKey">计价单位ID</param>
        /// <param name="isIncludedTax">含税单价</param>
        /// <param name="taxRateKey">税率</param>
        /// <param name="isGetTaxRate">是否读取系统税率表中的税率值</param>
        public static void SetCurrentInStockPrice(this AbstractBillPlugIn plugIn, DataChangedEventArgs e,
            string valueChangedFields = ",FMATERIALID,FUNITID,FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FAuxPropId,FBASEUNITQTY,FUNITID,FBASEUNITID,",
            string headStockOrgKey = "FSTOCKORGID",
            string detailEntryKey = "FEntity",
            string detailEntryORM = "Entity",
            string materialKey = "FMATERIALID",
            string priceListKey = "FCDPriceListId",
            string dateKey = "FDATE",
            string ownerKey = "FOWNERID",
            string stockKey = "FSTOCKID",
            string lotKey = "FLot",
            string auxPropIdKey = "FAuxPropId",
            string detailBaseUnitQtyKey = "FBaseUnitQty",
            string detailQtyKey = "FQty",
            string detailReferencePrice = "FReferencePrice",
            string detailFPRICEUNITIDKey = "FUNITID",
            string isIncludedTax = "FIsIncludedTax",
            string taxRateKey = "FEntryTaxRate",
            bool isGetTaxRate = false,
            Action<List<PriceResult>> changeHandler = null)
        {

            // IndexOf is a case-sensitive substring search, so the changed field's name must
            // appear in the comma-delimited list with the same casing. A change to any other field
            // leaves the bill untouched.
            if ((valueChangedFields.IndexOf(e.Field.FieldName.WrapString()) > -1))
            {
                // Only the changed row is priced, because e.Row is passed as the row index.
                plugIn.SetCurrentInStockPrice(headStockOrgKey, detailEntryKey, detailEntryORM, materialKey, priceListKey, dateKey,
                    ownerKey, stockKey, lotKey, auxPropIdKey, detailBaseUnitQtyKey, detailQtyKey, detailReferencePrice, detailFPRICEUNITIDKey, isIncludedTax, taxRateKey,
                    isGetTaxRate, e.Row, changeHandler);
            }
        }

        /// <summary>
        /// 设置同行单据体各物料的价格
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="headStockOrgKey">表头库存组织字段</param>
        /// <param name="detailEntryKey">需要设置价格的行体行ID</param>
        /// <param name="materialKey">材料字段</param>
        /// <param name="priceListKey">调价单</param>
        /// <param name="dateKey">日期字段</param>
        /// <param name="ownerKey">货主字段</param>
        /// <param name="stockKey">仓库</param>
        /// <param name="lotKey">批次</param>
        /// <param name="auxPropIdKey">辅助属性</param>
        /// <param name="detailBaseUnitQtyKey">基本单位数量</param>
        /// <param name="detailQtyKey">数量</param>
        /// <param name="detailReferencePrice">参考价格</param>
        /// <param name="detailFPRICEUNITIDKey">计价单位ID</param>
        /// <param name="isIncludedTax">含税单价</param>
        /// <param name="taxRateKey">税率</param>
        /// <param name="isGetTaxRate">是否读取系统税率表中的税率值</param>
        /// <param name="rowIndex">需要设置价格的行，-1代表全部行</param>
        public static void SetCurrentInStockPrice(this AbstractBillPlugIn plugIn,
            string headStockOrgKey = "FSTOCKORGID",
            string detailEntryKey = "FEntity",
            string detailEntryORM = "Entity",
            string materialKey = "FMATERIALID",
            string priceListKey = "FCDPriceListId",
            string dateKey = "FDATE",
            string ownerKey = "FOWNERID",
            string stockKey = "FSTOCKID",
            string lotKey = "FLot",
            string auxPropIdKey = "FAuxPropId",
            string detailBaseUnitQtyKey = "FBaseUnitQty",
            string detailQtyKey = "FQty",
            string detailReferencePrice = "FReferencePrice",
            string detailFPRICEUNITIDKey = "FUNITID",
            string isIncludedTax = "FIsIncludedTax",
            string taxRateKey = "FEntryTaxRate",
            bool isGetTaxRate = false,
            int rowIndex = 0,
            Action<List<PriceResult>> changeHandler = null)
        {
            // Without a header stock organization nothing can be priced. The method returns after
            // the message, before any button is disabled and outside the try, so the finally block
            // has nothing to undo.
            var headStockOrg = plugIn.Model.GetValue(headStockOrgKey) as DynamicObject;
            if (headStockOrg == null)
            {
                plugIn.View.ShowErrMessage("库存组织不可为空，请先启用库存管理！");
                return;
            }
            // These six buttons stay disabled while prices are fetched and written, which keeps
            // the bill from being saved or submitted while rows are half updated. The finally
            // block re-enables them even if the lookup throws.
            plugIn.View.GetMainBarItem("tbSplitSave").Enabled = false;
            plugIn.View.GetMainBarItem("tbSave").Enabled = false;
            plugIn.View.GetMainBarItem("tbSaveTemp").Enabled = false;
            plugIn.View.GetMainBarItem("tbSplitSubmit").Enabled = false;
            plugIn.View.GetMainBarItem("tbSubmit").Enabled = false;
            plugIn.View.GetMainBarItem("tbCancelAssign").Enabled = false;
            try
            {
            List<string> objFieldList = new List<string>() { materialKey, ownerKey, stockKey };
            // The same organization ID goes into every row argument, the lot lookup and the stock
            // filter.
            long headStockOrgId = long.Parse(headStockOrg["ID"].ToString());
            PriceDetailArg args;
            List<string> stockFieldValues = null;
            List<string> priceListValues = null;
            int rowIdx;
            decimal detailBaseQty;
            object detailLotno;
            bool hasStockFields, hasPriceList;
            long masterid;
            // One PriceArgs is shared by all rows. The date is read once, and Convert.ToDateTime
            // turns a null value into DateTime.MinValue instead of throwing.
            PriceArgs priceArgs = new PriceArgs
            {
                StockOrgID = headStockOrgId,
                BillDate = Convert.ToDateTime(plugIn.Model.GetValue(dateKey, rowIndex))
            };
            // Builds one row's argument. The material master ID arrives as a string from TryParse
            // and goes through Convert.ToInt32, so it must be numeric and within int range.
            Func<long, long, string, int, string, decimal, PriceDetailArg> func = new Func<long, long, string, int, string, decimal, PriceDetailArg>((orgID, mId, mMstId, rIdx, lNo, dQty) =>
            {
                return new PriceDetailArg
                {
                    StockOrgID = orgID,
                    MaterialId = mId,
                    MaterialMasterId = Convert.ToInt32(mMstId),
                    Row = rIdx,
                    LotNo = lNo,
                    Qty = dQty
                };
            });
            DynamicObjectCollection pages = plugIn.GetEntryItems(detailEntryKey);
            
            foreach (var page in pages)
            {
                // Seq is one-based and the model row index is zero-based, so Seq 3 is row 2. A
                // rowIndex of -1 selects every row; any other value selects only the matching row.
                rowIdx = Convert.ToInt32(page["Seq"]) - 1;
                if (rowIdx == rowIndex || rowIndex == -1)
                {
                    detailBaseQty = Convert.ToDecimal(plugIn.View.Model.GetValue(detailBaseUnitQtyKey, rowIdx));
                    detailLotno = plugIn.Model.GetValue(lotKey, rowIdx);
                    // Both lot values stay "0" in the request and the filter when no lot is
                    // resolved.
                    String lotno = "0";
                    String masterLotno = "0";

                    // A lot typed as text is resolved only when a material is set, using the text,
                    // the material's msterID and the stock organization ID. The first returned
                    // row's FMASTERID becomes the master lot; if nothing is found, both values
                    // stay "0".
                    if (detailLotno is string && !string.IsNullOrWhiteSpace(detailLotno.ToString())
                        && (plugIn.Model.GetValue(materialKey, rowIdx) as DynamicObject) != null)
                    {
                        //如果是K/3批次对象，取到用户输入的lotno和对应的Morterid
                        DynamicObjectCollection retLot = CommonServiceHelper.GetLotID(plugIn.Context, detailLotno.ToString(), 
                            (plugIn.Model.GetValue(materialKey, rowIdx) as DynamicObject)["msterID"].ToString(), headStockOrgId.ToString());
                        if (retLot.Count > 0)
                        {
                            lotno = detailLotno.ToString();
                            masterLotno = retLot[0]["FMASTERID"].ToString();
                        }
                    }
                    else if (detailLotno is DynamicObject && detailLotno != null)
                    {
                        var dy = detailLotno as DynamicObject;
                        lotno = dy["Number"].ToString();
                        masterLotno = dy["msterID"].ToString();
                    }
                    else
                    {
                        //去掉原来批次为空取默认批次，现在不默认批次带来的逻辑影响
                        lotno = "0";
                        masterLotno = "0";
                    }

                    //辅助属性
                    var auxPropId = plugIn.Model.GetValue(auxPropIdKey, rowIdx);
                    DynamicObject auxObj = null;
                    if (auxPropId == null)
                    {
                        // The zero is boxed as a long rather than an int because the later
                        // (long)auxPropId unboxes it, and unboxing a boxed int that way throws
                        // InvalidCastException.
                        auxPropId = 0L;
                    }
                    else
                    {
                        auxObj = auxPropId as DynamicObject;
                        auxPropId = Convert.ToInt64(auxObj["Id"]);
                    }

                    // Material comes first in both field lists, so whenever either check succeeds
                    // the material is set and stockFieldValues[0] exists. When only the stock
                    // check succeeds, indices 1 and 2 also exist for the filter.
                    hasStockFields = TryParse(plugIn, objFieldList, out stockFieldValues, rowIdx);
                    // This check reads the "ID" property instead of msterID, so priceListValues[1]
                    // is the price list's own ID.
                    hasPriceList = TryParse(plugIn, new List<string>() { materialKey, priceListKey }, out priceListValues, rowIdx, "ID");
                    if (hasStockFields || hasPriceList)
                    {
                        //调价单是物料相关性属性的，所以加入物料ID 作为参数  
                        masterid = long.Parse((plugIn.Model.GetValue(materialKey, rowIdx) as DynamicObject)["ID"].ToString());
                        // MaterialId receives the material's ID, MaterialMasterId receives the
                        // msterID string from the stock check, and the quantity sent is the
                        // base-unit quantity.
                        args = func(headStockOrgId, masterid, stockFieldValues[0], rowIdx, lotno, detailBaseQty);
                        //如果返回的价格列表是基于物料、实际库存相关性属性，那么过滤当前明细的物料、合格库存组织、货主、仓库、批次
                        args.StockInventoryWhere = hasPriceList
                            ? ""
                            : string.Format(WHERECLAUSEFORMAT, stockFieldValues[0],
                                headStockOrgId, stockFieldValues[1], stockFieldValues[2], masterLotno);

                        args.TaxRate = Convert.ToDecimal(plugIn.View.Model.GetValue(taxRateKey, rowIdx));
                        args.AuxProp = auxObj;
                        args.AuxPropId = (long)auxPropId;
                        // PriceListId sits on the shared PriceArgs, so each qualifying row
                        // overwrites it and the service receives the last row's value. A value of
                        // 0 means no price list.
                        priceArgs.PriceListId = hasPriceList ? Convert.ToInt32(priceListValues[1]) : 0;
                        priceArgs.PriceDetailArg.Add(args);
                    }
                }
            }
            // Reference mode is on only when the key equals "FCDPriceListId". StockRefPriceEdit
            // passes an empty key, so its calls always run with reference mode off.
            bool isReference = false;
            if (priceListKey == "FCDPriceListId")
            {
                isReference = true;
            }

            // All qualifying rows go to the service in this one call.
            var prices = PriceServiceHelper.GetDispatchPriceArray(plugIn.Context, priceArgs, isReference);

            // With an empty result, no row value changes; only the buttons are toggled.
            if (prices.Count > 0)
            {
                // A supplied handler receives the whole list and replaces the default write-back
                // entirely, tax rate updates included.
                if (changeHandler == null)
                {
                    foreach (var item in prices)
                    {
                        // item.Row is used as a zero-based model row index, matching the rowIdx
                        // placed in each request argument.
                        var row = item.Row;
                        // Both quantities are read because the FUNITID branch rescales the price
                        // by their ratio.
                        var detailQty = Convert.ToDecimal(plugIn.Model.GetValue(detailBaseUnitQtyKey, row));
                        var receiptQty = Convert.ToDecimal(plugIn.Model.GetValue(detailQtyKey, row));
                        long detailMaterialId = 0;
                        var objMaterial = plugIn.Model.GetValue(materialKey, row) as DynamicObject;
                        // Rows whose material is now empty are skipped unchanged.
                        if (objMaterial != null)
                        {
                            detailMaterialId = Convert.ToInt64(objMaterial["Id"]);

                            // In reference mode a result with no pricing unit leaves the row's
                            // rate and prices as they are.
                            if (item.PriceUnit == 0 && isReference)
                            {
                                continue;
                            }

                            var taxRate = item.TaxRate;
                            //调拨退货单退拨价格要跟调拨单价格一致，退拨价税率由程序写死
                            string formId = plugIn.View.OpenParameter.FormId;
                            var Rate = Convert.ToDecimal(plugIn.View.Model.GetValue(taxRateKey, row)); ;
                            // For the two listed forms a non-zero rate already on the row is kept.
                            // Otherwise the returned rate is written, rounded to two decimals.
                            if ((formId == "DE_SCMS_ALLOTRECEIPT" || formId == "DE_SCMS_DRB") && Rate != 0)
                            {
                            }
                            else
                            {
                                // The session flag is true only while this SetValue runs and is
                                // reset right after it.
                                plugIn.View.Session["canAlterRate"] = true;
                                // Math.Round on a decimal rounds half to even by default, so 0.125
                                // becomes 0.12 and 0.135 becomes 0.14.
                                taxRate = Math.Round(taxRate, 2);
                                // Neither the default trigger list nor the one StockRefPriceEdit
                                // builds contains the tax rate, reference price or FTAXPRICE keys.
                                // Their change events therefore cannot start another lookup
                                // through the change-event overload.
                                plugIn.View.Model.SetValue(taxRateKey, taxRate, row);
                                plugIn.View.Session["canAlterRate"] = false;
                            }
                           
                            // Both prices stay 0 unless a branch sets them, and zero values are
                            // not written below.
                            var price = 0m;
                            var taxPrice = 0m;
                            var ratio = 1m;
                            // With a separate pricing unit field, the returned price is expressed
                            // in that unit. The "FUNITID" key takes the quantity-ratio path
                            // instead.
                            if (detailFPRICEUNITIDKey != "FUNITID")
                            {
                                var FPriceUnit = plugIn.Model.GetValue(detailFPRICEUNITIDKey, row) as DynamicObject;
                                long FPriceUnitId = 0;
                                if (FPriceUnit != null)
                                {
                                    FPriceUnitId = Convert.ToInt64(FPriceUnit["Id"]);
                                }
                                // Without both units no conversion is possible, so the row is left
                                // unchanged.
                                if (FPriceUnitId == 0 || item.PriceUnit == 0)
                                {
                                    continue;
                                }
                                else
                                {
                                    if (FPriceUnitId == item.PriceUnit)
                                    {
                                        price = item.Price;
                                        taxPrice = item.TaxPrice;
                                    }
                                    else
                                    {
                                        // Both prices are multiplied by the factor returned for
                                        // this material between the result's unit and the row's
                                        // unit. For example, a factor of 12 turns 2.5 into 30.
                                        ratio = SPPickMtrlServiceHelper.GetConvertTimes(plugIn.Context, item.PriceUnit, FPriceUnitId, detailMaterialId);
                                        price = item.Price * ratio;
                                        taxPrice = item.TaxPrice * ratio;
                                    }
                                }
                            }
                            else
                            { //如果单价对象没有计价单位这个属性则使用基本计价，数量续以换算系数  分子 分母调过来
                                // A zero entered quantity would cause a division by zero, so the
                                // row is skipped.
                                if (receiptQty == 0)
                                {
                                    continue;
                                }
                                // The price is rescaled by base quantity over entered quantity:
                                // price 5, base quantity 24 and quantity 2 give 5 × 24 / 2 = 60. A
                                // zero base quantity leaves both prices at 0, so nothing is
                                // written.
                                if (detailQty != 0)
                                {
                                    price = item.Price * detailQty / receiptQty;                                   
                                    taxPrice = item.TaxPrice * detailQty / receiptQty;
                                }
                            }
                            // The tax-inclusive flag is read from the header without a row index,
                            // so it applies to every row.
                            var isIncludedTaxX = Convert.ToBoolean(plugIn.View.Model.GetValue(isIncludedTax)); //判断是否含税单价
                            if (price != 0)
                            {
                                // When a price list key is given, the tax-inclusive flag picks
                                // which one of the two prices is written. With an empty key, as
                                // StockRefPriceEdit passes, both non-zero prices are written.
                                if (!isIncludedTaxX || priceListKey == "") //如果不带调价单，就直接按含税单价赋值，否则，根据调价单的含税单价设定单价和含税单价。
                                { //not include Tax default price
                                    // Each write sets the value, refreshes that cell in the view
                                    // and then runs the field's update service for the row, in
                                    // that order.
                                    plugIn.View.Model.SetValue(detailReferencePrice, price, row);
                                    plugIn.View.UpdateView(detailReferencePrice, row);
                                    plugIn.View.InvokeFieldUpdateService(detailReferencePrice, row);
                                }
                            }
                            if (taxPrice != 0)
                            {
                                if (isIncludedTaxX || priceListKey == "") //如果不带调价单，就直接按含税单价赋值，否则，根据调价单的含税单价设定单价和含税单价。
                                {
                                    // The key of the tax-inclusive price field is fixed here and
                                    // does not come from a parameter.
                                    plugIn.View.Model.SetValue("FTAXPRICE", taxPrice, row);
                                    plugIn.View.UpdateView("FTAXPRICE", row);
                                    plugIn.View.InvokeFieldUpdateService("FTAXPRICE", row);
                                }
                            }
                        }
                    }
                }
                else
                {
                    changeHandler.Invoke(prices);
                }
            }

            }
            finally
            {
            // The buttons are set to enabled regardless of the state they had before the call.
            plugIn.View.GetMainBarItem("tbSplitSave").Enabled = true;
            plugIn.View.GetMainBarItem("tbSave").Enabled = true;
            plugIn.View.GetMainBarItem("tbSaveTemp").Enabled = true;
            plugIn.View.GetMainBarItem("tbSplitSubmit").Enabled = true;
            plugIn.View.GetMainBarItem("tbSubmit").Enabled = true;
            plugIn.View.GetMainBarItem("tbCancelAssign").Enabled = true;
            }
        }



        /// <summary>
        /// 准备并初始化税率参数对象
        /// </summary>
        /// <param name="type">参数类型</param>
        /// <returns></returns>
        private static TaxRuleConditionParam PrepareTaxRuleParam(TaxType type, string materialKey, int row,
            AbstractBillPlugIn plugIn)
        {
            var taxRValue = new TaxRuleConditionParam();
            // The main organization comes from the first organization field whose IsMainOrg is 1.
            // If the form has no such field, or its value is null, MainBusinessOrg keeps its
            // default.
            var field = plugIn.View.BillBusinessInfo.GetFieldList()
                .Where(p => p is OrgField && (p as OrgField).IsMainOrg == 1)
                .Select(p => p as OrgField).FirstOrDefault();
            if (field != null)
            {
                var mainOrg = plugIn.View.Model.GetValue(field.Key);
                if (mainOrg != null)
                {
                    // A value that is not a DynamicObject yields -1; otherwise the object's Id is
                    // parsed as an int.
                    taxRValue.MainBusinessOrg = (mainOrg as DynamicObject) == null
                        ? -1
                        : int.Parse((mainOrg as DynamicObject)["Id"].ToString());
                }
            }
            taxRValue.TaxType = type;
            // Bill holds the form ID, and BillType holds the text of FBillTypeID, or null when
            // that field is empty.
            taxRValue.Bill = plugIn.View.BillBusinessInfo.GetForm().Id;
            var billType = plugIn.View.Model.GetValue("FBillTypeID");
            taxRValue.BillType = (billType == null) ? null : billType.ToString();

            // The tax category is TaxType_Id from the first MaterialBase entry of the row's
            // material. When no material is set, both material values stay unset.
            DynamicObject material = (DynamicObject)plugIn.View.Model.GetValue(materialKey, row);
            if (material != null)
            {
                taxRValue.Material = material["Id"].ToString();
                taxRValue.TaxCategoryForMaterial =
                    ((DynamicObjectCollection)material["MaterialBase"])[0]["TaxType_Id"].ToString();
            }
            return taxRValue;
        }

        /// <summary>
        /// 读取指定行各基础资料字段的值
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="objFieldList">字段列表</param>
        /// <param name="result">各字段的取值</param>
        /// <param name="rowIndex">行号</param>
        /// <param name="propertyName">取值属性</param>
        /// <returns>所有字段都有值时返回true</returns>
        private static bool TryParse(AbstractBillPlugIn plugIn, List<string> objFieldList, out List<string> result, int rowIndex, string propertyName = "msterID")
        {
            // The flag starts true, so an empty field list returns true with an empty result. The
            // first field without a value sets it to false and stops the loop, leaving only the
            // values read before that field.
            bool _isTry = true;
            result = new List<string>();

            foreach (var key in objFieldList)
            {
                var field = plugIn.View.BusinessInfo.GetField(key);
                var objValue = plugIn.Model.GetValue(key, rowIndex);
                if (objValue == null)
                {
                    _isTry = false;
                    break;
                }

                // Organization-typed values always contribute their Id, whatever propertyName asks
                // for. An organization owner therefore fills the owner slot with its Id.
                if ((((objValue as DynamicObject)
                    .DynamicObjectType) as Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType).Name.Equals("Organization"))
                {
                    result.Add(((objValue as DynamicObject)["Id"]).ToString());
                }
                else
                {
                    // Every other value contributes the requested property as text, msterID by
                    // default.
                    result.Add(((objValue as DynamicObject)[propertyName]).ToString());
                }
            }
            return _isTry;
        }

    }

    /// <summary>
    /// 出库客户端插件
    /// </summary>
    [Description("出库客户端插件")]
    public class StockRefPriceEdit : IxbeNo.DE.Core.PlugIn.AbstractCYBillPlugIn
    {
        /// <summary>
        /// Pricing at bind time runs for every row (index -1), and only when the view was opened
        /// with a CreateFrom other than Default.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            // The base binding runs first, so the row values read by the lookup are already in the
            // model.
            base.AfterBindData(e);
            if (this.View.OpenParameter.CreateFrom != CreateFrom.Default)
            {
                // The actual-quantity fields are passed as the base and entered quantity keys, so
                // both the request quantity and the price ratio use them. The empty price list key
                // switches off reference mode.
                string BaseQtyfieldKey = "FBASEActualQTY";
                string QTYFieldKey = "FActualQTY";
                this.SetCurrentInStockPrice("FSTOCKORGID",
                "FEntity",
               "Entity",
               "FMATERIALID",
               "",
               "FDATE",
               "FOWNERID",
               "FSTOCKID",
               "FLot",
               "FAuxPropId",
               BaseQtyfieldKey,
               QTYFieldKey,
               "FReferencePrice",
               "FUNITID",
               "FIsIncludedTax",
               "FEntryTaxRate",
               false,
               -1);
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The trigger list ends with the base actual-quantity key and, unlike the default,
            // leaves out auxiliary property and base unit. isGetTaxRate and changeHandler keep
            // their defaults, so the default write-back applies the results.
            string BaseQtyfieldKey = "FBASEActualQTY";
            string QTYFieldKey = "FActualQTY";
            this.SetCurrentInStockPrice(e, ",FMATERIALID,FUNITID,FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,"+ BaseQtyfieldKey + ",",
                   "FSTOCKORGID",
                   "FEntity",
                   "Entity",
                   "FMATERIALID",
                   "",
                   "FDATE",
                   "FOWNERID",
                   "FSTOCKID",
                   "FLot",
                   "FAuxPropId",
                    BaseQtyfieldKey,
                    QTYFieldKey,
                    "FReferencePrice",
                   "FUNITID",
                   "FIsIncludedTax",
                   "FEntryTaxRate");
        }
    }

}
