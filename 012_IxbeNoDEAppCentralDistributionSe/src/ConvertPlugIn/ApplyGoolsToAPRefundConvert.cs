/*
 * Fills in the header and entry rows of each refund bill made from a store goods request during
 * bill conversion. OnAfterCreateLink drives the work for each target header. It takes the book and
 * exchange settings, replaces supplier-typed counterparties, then rebuilds the entry rows from the
 * source entry rows. Rows are either one per source row or one per settlement type, depending on a
 * payment-organization parameter. The header totals are then recomputed from the rebuilt rows.
 * GetPurPose settles the shared Fpurpose value once per conversion, before the loop, so every
 * bill's rows get the same purpose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.FIN.CN.App.Core;
using IxbeNo.FIN.CN.App.ServicePlugIn;
using IxbeNo.FIN.CN.App.ServicePlugIn.BillConvertPlugIn;
using IxbeNo.FIN.Core;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.ConvertPlugIn
{
    /// <summary>
    /// 门店要货申请单下推付款单，转换规则为付款退款单，用于发起暂退货
    /// </summary>
    [Description("门店要货申请单-付款退款单单据转换插件")]
    [Kingdee.BOS.Util.HotUpdate]
    public class ApplyGoolsToAPRefundConvert : AbstractCNCommonConvert
    {
        /// <summary>
        /// Holds the purpose records found by the latest GetPurPose query; GetPurPose uses it to
        /// check whether Fpurpose is one of them.
        /// </summary>
        private DynamicObjectCollection purpose;
        protected Dictionary<string, DynamicObject> settleTypeMap = new Dictionary<string, DynamicObject>();
        /// <summary>
        /// Set to the target business info at the start of OnAfterCreateLink, before the base call.
        /// </summary>
        private BusinessInfo binfo;

        /// <summary>
        /// These four overrides only hand the event to the base class and add no behaviour of their
        /// own.
        /// </summary>
        public override void OnInitVariable(InitVariableEventArgs e)
        {
            base.OnInitVariable(e);
        }

        public override void OnQueryBuilderParemeter(QueryBuilderParemeterEventArgs e)
        {
            base.OnQueryBuilderParemeter(e);
        }

        public override void OnBeforeFieldMapping(BeforeFieldMappingEventArgs e)
        {
            base.OnBeforeFieldMapping(e);
        }

        /// <summary>
        /// 获取单据转换的源单与目标一的字段映射规则。
        /// </summary>
        /// <param name="e"></param>
        public override void OnFieldMapping(FieldMappingEventArgs e)
        {
            base.OnFieldMapping(e);
        }

        /// <summary>
        /// Keeps Fpurpose only if its id appears among the purpose records matched by the fixed
        /// filter below, and replaces it with a fresh load of that record. Otherwise Fpurpose
        /// becomes null, and the entry builders then leave PURPOSEID unset.
        /// </summary>
        private void GetPurPose()
        {
            QueryBuilderParemeter qbp = new QueryBuilderParemeter();
            var column = SelectorItemInfo.CreateItems("FID");
            qbp.FormId = "CN_RECPAYPURPOSE";
            qbp.SelectItems = column;
            // Every part of this filter is a literal, so each call runs the same query.
            qbp.FilterClauseWihtKey = string.Format(" FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND FRECPAYTYPE='{0}' AND FBUSINESSTYPE='{1}' AND FFINMANEGEMENT='{2}'",
                1, 3, 1);
            purpose = QueryServiceHelper.GetDynamicObjectCollection(this.Context, qbp, null);
            if (purpose != null && purpose.Count > 0)
            {
                // A null Fpurpose passes this test and stays null on the next line; a non-null one
                // is kept only when its id is in the query result.
                if (Fpurpose == null || purpose.Select(c => Convert.ToInt64(c["FID"])).ToList().Contains(Convert.ToInt64(Fpurpose["id"])))
                {
                    Fpurpose = Fpurpose == null ? null : CNCommonFunction.GetDynamicObjectByID(Context, "CN_RECPAYPURPOSE", Convert.ToInt64(Fpurpose["id"]));
                }
                else
                {
                    Fpurpose = null;
                }
            }
            else
            {
                Fpurpose = null;
            }
        }

        /// <summary>
        /// 设置单据的值
        /// </summary>
        /// <param name="e"></param>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            // Recorded before the base call so the field already holds this conversion's target
            // info while the rest of the method runs.
            binfo = e.TargetBusinessInfo;
            base.OnAfterCreateLink(e);
            ExtendedDataEntity[] exEnts = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            DynamicFormModelProxy modelProxy = GetModelProxy(e);
            // GetBillTypeFpurosId runs before GetPurPose, which then filters the Fpurpose value.
            // Both run once for all headers, so every bill in the batch shares one purpose.
            GetBillTypeFpurosId(exEnts);
            GetPurPose();
            foreach (ExtendedDataEntity item in exEnts)
            {
                // Pointing the proxy at this header is what makes CreateNewEntryRow and the header
                // writes below apply to this bill.
                modelProxy.DataObject = item.DataEntity;
                //获取启用系统的账簿和汇率套餐
                GetMainBookAndExchange(item);
                GetSettleExchange(item);
                SetContactUnitAndPayUnit(modelProxy.DataObject, e);

                //修改付款公司多币种
                IsGroupSrcEntry = GetGroupFlagBySysParam(e.Context, Convert.ToInt64(item.DataEntity["FPAYORGID_ID"]));
                // The target rows are cleared and rebuilt from scratch. The builders create rows
                // at indexes 0, 1, 2… and write through those same indexes, so any rows left in
                // place would misalign them.
                DynamicObjectCollection entryCollection = item.DataEntity["REFUNDBILLENTRY"] as DynamicObjectCollection;
                if (entryCollection != null && entryCollection.Count > 0)
                {
                    entryCollection.Clear();
                }
                DynamicObjectCollection srcEntryCollection = item.DataEntity["REFUNDBILLSRCENTRY"] as DynamicObjectCollection;
                // 退款合计
                decimal maxRefund = srcEntryCollection.Sum(c => c.GetValue<decimal>("REALREFUNDAMOUNT"));
                // Throws when the source refund total is zero or negative. For example, rows of 30
                // and -30 sum to 0 and stop the whole conversion.
                if (maxRefund <= 0)
                {
                    // 非常抱歉，不满足条件：可下推的金额合计需要小于0。
                    throw new KDException(string.Empty, ResManager.LoadKDString("非常抱歉，不满足条件：可下推的金额合计需要小于0。", "003257000004009", SubSystemType.FIN));
                }
                // 根据财务核算分组将源单分录分组
                if (IsGroupSrcEntry)
                {
                    // The grouped mode merges source rows with the same settlement type into one
                    // target row; the other mode copies them row for row.
                    SetEntryByGroupSrcEntry(e, modelProxy, srcEntryCollection, entryCollection);
                }
                else
                {
                    SetEntryWithoutGroup(e, modelProxy, srcEntryCollection, entryCollection);
                }

                // The header total is recomputed from the rebuilt rows rather than reused from the
                // source check above. In the grouped mode each row is a group sum.
                maxRefund = entryCollection.Sum(c => c.GetValue<decimal>("REFUNDAMOUNTFOR"));
                //处理表头
                modelProxy.DataObject["MAINBOOKCURRID_Id"] = MainbookCurrency;
                if (MainbookCurrency > 0)
                {
                    modelProxy.DataObject["MAINBOOKCURRID"] = CNServiceCommonFun.GetDynamicObject(Context, "BD_Currency", MainbookCurrency);
                }
                modelProxy.DataObject["EXCHANGERATE"] = ExchangeRate;
                modelProxy.DataObject["SETTLERATE"] = settleExchangeRate;
                modelProxy.DataObject["REFUNDTOTALAMOUNTFOR"] = maxRefund;
                modelProxy.DataObject["REALREFUNDAMOUNTFOR"] = maxRefund;
                modelProxy.DataObject["REFUNDAMOUNTFOR_H"] = maxRefund;
                // The local-currency header amount is the total times ExchangeRate, rounded to
                // famountDigits. For example, 150 at rate 7 gives 1050.
                modelProxy.DataObject["REFUNDAMOUNT_H"] = FieldFormatterUtil.MathRound(maxRefund * ExchangeRate, RoundTypeFor, famountDigits);
                // Ids are compared as strings, so the flag is true only when the pay and settle
                // organization ids print the same.
                modelProxy.DataObject["FISSAMEORG"] = modelProxy.DataObject["FPAYORGID_Id"].ToString() == modelProxy.DataObject["SETTLEORGID_Id"].ToString();
            }
        }

        /// <summary>
        /// Creates one target row per source row in source order, so target row i mirrors source
        /// row i.
        /// </summary>
        private void SetEntryWithoutGroup(CreateLinkEventArgs e, DynamicFormModelProxy modelProxy, DynamicObjectCollection srcEntryCollection, DynamicObjectCollection entryCollection)
        {
            int entryRowIndex = 0;

            foreach (var srcEntryItem in srcEntryCollection)
            {
                // The entry definition does not change between iterations; it is looked up again
                // on each pass.
                var entry = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals("REFUNDBILLENTRY", StringComparison.OrdinalIgnoreCase));
                modelProxy.CreateNewEntryRow(entry, entryRowIndex);
                entryCollection[entryRowIndex]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                entryCollection[entryRowIndex]["FPOSTDATE"] = modelProxy.DataObject["Date"];
                decimal realamothisactamo = srcEntryItem.GetValue<decimal>("REALREFUNDAMOUNT");
                // The settlement type is copied only for a positive source id; otherwise the new
                // row keeps whatever CreateNewEntryRow gave it.
                if (Convert.ToInt64(srcEntryItem["SRCSETTLETYPEID_Id"]) > 0)
                {
                    entryCollection[entryRowIndex]["SETTLETYPEID_Id"] = srcEntryItem["SRCSETTLETYPEID_Id"];
                    entryCollection[entryRowIndex]["SETTLETYPEID"] = srcEntryItem["SRCSETTLETYPEID"];
                }

                if (Fpurpose != null)
                {
                    entryCollection[entryRowIndex]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[entryRowIndex]["PURPOSEID"] = Fpurpose;
                }
                entryCollection[entryRowIndex]["REFUNDAMOUNTFOR"] = realamothisactamo;
                entryCollection[entryRowIndex]["REALREFUNDAMOUNTFOR"] = realamothisactamo;
                entryCollection[entryRowIndex]["REFUNDAMOUNTFOR_E"] = realamothisactamo;

                // Two rates apply to the same amount. REFUNDAMOUNT uses the settlement rate and
                // rounding, while REALREFUNDAMOUNT and REFUNDAMOUNT_E use the main-book rate. For
                // example, 100 at settlement rate 1 and book rate 7 gives 100 and 700.
                var execMainRefund = FieldFormatterUtil.MathRound(realamothisactamo * ExchangeRate, RoundTypeFor, famountDigits);
                entryCollection[entryRowIndex]["REFUNDAMOUNT"] = FieldFormatterUtil.MathRound(realamothisactamo * settleExchangeRate, settleRoundTypeFor, settlefamountDigits);
                entryCollection[entryRowIndex]["REALREFUNDAMOUNT"] = execMainRefund;
                entryCollection[entryRowIndex]["REFUNDAMOUNT_E"] = execMainRefund;
                entryRowIndex++;
            }
        }

        /// <summary>
        /// Creates one target row per distinct source settlement type. Each row carries the sum of
        /// all source amounts of that type.
        /// </summary>
        private void SetEntryByGroupSrcEntry(CreateLinkEventArgs e, DynamicFormModelProxy modelProxy, DynamicObjectCollection srcEntryCollection, DynamicObjectCollection entryCollection)
        {
            // Distinct keeps the first source row of each key as judged by SrcEntryComparer. That
            // representative supplies the settlement type copied below.
            var distinctEntry = srcEntryCollection.Distinct(new SrcEntryComparer("SRCSETTLETYPEID_Id"));
            int entryRowIndex = 0;
            foreach (var item in distinctEntry)
            {
                var entry = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals("REFUNDBILLENTRY", StringComparison.OrdinalIgnoreCase));
                modelProxy.CreateNewEntryRow(entry, entryRowIndex);

                // Sums are matched by the string form of the settlement type id. For example, rows
                // (type 1, 100), (type 2, 30) and (type 1, 20) give two target rows, of 120 and
                // 30.
                decimal realamothisactamo = srcEntryCollection.Where(d => d["SRCSETTLETYPEID_Id"].ToString() == item["SRCSETTLETYPEID_Id"].ToString()).Sum(d => Convert.ToDecimal(d["REALREFUNDAMOUNT"]));

                entryCollection[entryRowIndex]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                entryCollection[entryRowIndex]["FPOSTDATE"] = modelProxy.DataObject["Date"];
                // A group whose id is zero or less gets no settlement type copied, though its
                // amounts still become a row.
                if (Convert.ToInt64(item["SRCSETTLETYPEID_Id"]) > 0)
                {
                    entryCollection[entryRowIndex]["SETTLETYPEID_Id"] = item["SRCSETTLETYPEID_Id"];
                    entryCollection[entryRowIndex]["SETTLETYPEID"] = item["SRCSETTLETYPEID"];
                }
                if (Fpurpose != null)
                {
                    entryCollection[entryRowIndex]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[entryRowIndex]["PURPOSEID"] = Fpurpose;
                }
                entryCollection[entryRowIndex]["REFUNDAMOUNTFOR"] = realamothisactamo;
                entryCollection[entryRowIndex]["REALREFUNDAMOUNTFOR"] = realamothisactamo;
                entryCollection[entryRowIndex]["REFUNDAMOUNTFOR_E"] = realamothisactamo;

                var exectMainamo = FieldFormatterUtil.MathRound(realamothisactamo * ExchangeRate, RoundTypeFor, famountDigits);
                entryCollection[entryRowIndex]["REFUNDAMOUNT"] = FieldFormatterUtil.MathRound(realamothisactamo * settleExchangeRate, settleRoundTypeFor, settlefamountDigits);
                entryCollection[entryRowIndex]["REALREFUNDAMOUNT"] = exectMainamo;
                entryCollection[entryRowIndex]["REFUNDAMOUNT_E"] = exectMainamo;
                entryRowIndex++;
            }
        }

        /// <summary>
        /// 设置交易单位和付款方
        /// 如果收款方 或 付款方 为供应商，转换后设置为对应的往来组织
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <param name="e"></param>
        private void SetContactUnitAndPayUnit(DynamicObject dataEntity, CreateLinkEventArgs e)
        {
            // Shared between both steps so that the pay-unit step can reuse the contact-unit
            // lookup when both ids match.
            DynamicObject[] suppliers = null;
            int contactUnitId = 0;
            int payUnitId = 0;

            // 设置交易单位 
            if (dataEntity.GetValue<string>("CONTACTUNITTYPE").Equals("BD_Supplier", StringComparison.OrdinalIgnoreCase))
            {
                contactUnitId = dataEntity.GetValue<int>("CONTACTUNIT_Id");
                if (contactUnitId <= 0)
                {
                    // Returning here also skips the pay-unit step, so a supplier contact unit with
                    // no id leaves the payer as it is.
                    return;
                }
                // 获取往来组织--对应往来组织用资金组织过滤，调用组织过滤方法获取
                suppliers = GetSupplier(dataEntity, contactUnitId);
                if (suppliers != null && suppliers.Length > 0)
                {
                    // Only the first match is used. If nothing matches, the unit is cleared to id
                    // 0 and null.
                    dataEntity["CONTACTUNIT_Id"] = suppliers[0]["Id"];
                    dataEntity["CONTACTUNIT"] = suppliers[0];
                }
                else
                {
                    dataEntity["CONTACTUNIT_Id"] = 0;
                    dataEntity["CONTACTUNIT"] = null;

                }
            }

            // 设置付款方
            if (dataEntity.GetValue<string>("PAYUNITTYPE").Equals("BD_Supplier", StringComparison.OrdinalIgnoreCase))
            {
                payUnitId = dataEntity.GetValue<int>("PAYUNIT_Id");
                if (payUnitId <= 0)
                {
                    return;
                }
                // 当往来组织相同时，不重新获取                                   
                if (payUnitId != contactUnitId)
                {
                    // When both ids are equal, suppliers still holds the contact-unit lookup and
                    // is reused. If the contact unit was not a supplier, contactUnitId is 0, so
                    // any positive payUnitId triggers a fresh lookup.
                    suppliers = GetSupplier(dataEntity, payUnitId);
                }

                if (suppliers != null && suppliers.Length > 0)
                {
                    dataEntity["PAYUNIT_Id"] = suppliers[0]["Id"];
                    dataEntity["PAYUNIT"] = suppliers[0];
                }
                else
                {
                    dataEntity["PAYUNIT_Id"] = 0;
                    dataEntity["PAYUNIT"] = null;
                }
            }
        }

        private DynamicObject[] GetSupplier(DynamicObject dataEntity, int orgId)
        {
            // 使用供应商视图服务通过往来意向到结算组织过滤
            var supplierView = MetaDataServiceHelper.Load(this.Context, "BD_Supplier", true) as FormMetadata;
            OQLFilter o = new OQLFilter();
            // The passed id is matched against the supplier's FCORRESPONDORGID, and the use
            // organization must be the bill's pay organization. This returns suppliers whose
            // corresponding organization is the given id.
            var tmpFilter = new OQLFilterHeadEntityItem()
            {
                EntityKey = "FBillHead",
                FilterString = string.Format("FCORRESPONDORGID={0} and FUseOrgId={1}", orgId, Convert.ToInt32(dataEntity["FPAYORGID_Id"])),
            };
            o.Add(tmpFilter);

            // 查询供应商
            var _suppliers = BusinessDataServiceHelper.Load(this.Context, supplierView.BusinessInfo, null, o);
            // The result is returned unsorted and unfiltered, so callers take whichever supplier
            // comes first.
            return _suppliers;
        }
    }
}
