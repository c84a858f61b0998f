/*
 * Converts refund application bills into payment refund bills. It loads the allowed purposes once,
 * then goes through each target bill in turn. For each bill it sets the book currency and rates
 * through the base class, resolves supplier contact and pay units, and rebuilds the refund entries
 * from the source entries. It then fills the head totals from those entries. The entries are built
 * either one per source row or one per settle type, depending on an organization parameter. The
 * purpose check runs before the loop, and the per-bill rates are set before the entries are built,
 * because both the entry builders and the head amounts read them.
 */
using System;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Resource;
using IxbeNo.FIN.Core;
using System.ComponentModel;
using IxbeNo.FIN.CN.App.ServicePlugIn.BillConvertPlugIn;
using IxbeNo.FIN.CN.App.ServicePlugIn;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS;
using IxbeNo.FIN.CN.App.Core;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.ConvertPlugIn
{
    /// <summary>
    /// 退款申请单转付款退款单
    /// 每种结算方式退款金额的合计值，按照币别进行换算后（换算根据单据上的换算方式及所选的汇率类型取对应汇率）
    /// </summary>
    [Description("退款申请单-付款退款单单据转换插件")]
    public class RefundApplyToAPRefundBill : AbstractCNCommonConvert
    {
        /// <summary>
        /// Ids of the purpose records that pass the filter; reloaded on each GetPurPose call.
        /// </summary>
        DynamicObjectCollection purpose;
        /// <summary>
        /// 获取用途
        /// </summary>
        private void GetPurPose()
        {
            // Filters the purpose form on document status, forbid status, receipt/payment type,
            // business type and finance-management flag, using fixed codes.
            var sqlparemeter = new QueryBuilderParemeter
               {
                FormId = "CN_RECPAYPURPOSE",
                        SelectItems = SelectorItemInfo.CreateItems("FID"),
                        FilterClauseWihtKey = string.Format(" FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND FRECPAYTYPE='{0}' AND FBUSINESSTYPE='{1}' AND FFINMANEGEMENT='{2}'", 1, 3, 1),
               };
            purpose = QueryServiceHelper.GetDynamicObjectCollection(this.Context, sqlparemeter);

            if (purpose != null && purpose.Count > 0)
            {
                // The inherited Fpurpose is kept, and reloaded as a full record, only when its id
                // is in the allowed list; otherwise it is cleared and entries get no purpose. E.g.
                // allowed {7, 9}: id 9 is reloaded, id 8 becomes null.
                if (Fpurpose != null && purpose.Select(o => Convert.ToInt64(o["FID"])).ToList().Contains(Convert.ToInt64(Fpurpose["id"])))
                {
                    Fpurpose = Fpurpose == null ? null : CNCommonFunction.GetDynamicObjectByID(this.Context, "CN_RECPAYPURPOSE", Convert.ToInt64(Fpurpose["id"]));
                    return;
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
        BusinessInfo binfo;
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            // Saved before the base handler runs.
            this.binfo = e.TargetBusinessInfo;

            base.OnAfterCreateLink(e);

            #region 基础资料赋值
            ExtendedDataEntity[] src_HeadDataEntities = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            AbstractDynamicFormModel modelProxy = base.GetModelProxy(e);
            // Called before GetPurPose, which then checks whatever Fpurpose is current.
            this.GetBillTypeFpurosId(src_HeadDataEntities);
            GetPurPose();
            foreach (var item in src_HeadDataEntities)
            {
                // Pointing the model at this bill makes the CreateNewEntryRow calls and head
                // assignments below act on it.
                modelProxy.DataObject = item.DataEntity;
                // These calls set the rates per bill; the entry builders and head amounts below
                // read them, so they must come first.
                base.GetMainBookAndExchange(item);
                base.GetSettleExchange(item);
                SetContactUnitAndPayUnit(modelProxy.DataObject, e);
                //根据组织参数判断是否按结算方式合并分录
                base.IsGroupSrcEntry = base.GetGroupFlagBySysParam(e.Context, Convert.ToInt64(item.DataEntity["FPAYORGID_ID"]));//判断下游组织能不能合并
                // Any existing target entries are removed, so rows are rebuilt from index 0.
                DynamicObjectCollection entryCollection = item.DataEntity["REFUNDBILLENTRY"] as DynamicObjectCollection;
                if (entryCollection != null && entryCollection.Count > 0)
                    entryCollection.Clear();               
                DynamicObjectCollection srcEntryCollection = item.DataEntity["REFUNDBILLSRCENTRY"] as DynamicObjectCollection;
                //计算可下推的退款金额合计：退款金额（外币）
                decimal sumRefundAmount = srcEntryCollection.Sum(c => Convert.ToDecimal(c.GetValue<decimal>("REALREFUNDAMOUNT")));
                if (sumRefundAmount <=0)
                {
                    throw new KDException("", ResManager.LoadKDString("非常抱歉，不满足条件：可下推的金额合计需要小于0。", "003257000004009", SubSystemType.FIN));
                }
                // The organization parameter read above decides between one entry per settle type
                // and one entry per source row.
                if (base.IsGroupSrcEntry)
                {
                    SetEntryByGroupSrcEntry(e, modelProxy, srcEntryCollection, entryCollection);
                    
                }
                else
                {                   
                    SetEntryWithoutGroup(e, modelProxy, srcEntryCollection, entryCollection);
                }
                // The head total is recomputed from the built entries' REFUNDAMOUNTFOR. Both
                // builders copy REALREFUNDAMOUNT, so it equals the source total.
                sumRefundAmount = entryCollection.Sum(c => Convert.ToDecimal(c.GetValue<decimal>("REFUNDAMOUNTFOR")));//退款金额（外币）
                modelProxy.DataObject["MAINBOOKCURRID_Id"] = base.MainbookCurrency;
                if (base.MainbookCurrency > 0)
                {
                    modelProxy.DataObject["MAINBOOKCURRID"] = CNServiceCommonFun.GetDynamicObject(base.Context, "BD_Currency", base.MainbookCurrency);
                }
                modelProxy.DataObject["EXCHANGERATE"] = base.ExchangeRate;
                modelProxy.DataObject["SETTLERATE"] = base.settleExchangeRate;
                modelProxy.DataObject["REFUNDTOTALAMOUNTFOR"] = sumRefundAmount;
                modelProxy.DataObject["REALREFUNDAMOUNTFOR"] = sumRefundAmount;
                modelProxy.DataObject["REFUNDAMOUNTFOR_H"] = sumRefundAmount;
                // Local head amount is the total times ExchangeRate, rounded; e.g. 100.00 × 6.5
                // gives 650.00 at two digits.
                modelProxy.DataObject["REFUNDAMOUNT_H"] = FieldFormatterUtil.MathRound(sumRefundAmount * base.ExchangeRate, base.RoundTypeFor, base.famountDigits);
                // True when the pay organization id and the settle organization id match as
                // strings.
                modelProxy.DataObject["FISSAMEORG"] = (modelProxy.DataObject["FPAYORGID_Id"].ToString() == modelProxy.DataObject["SETTLEORGID_Id"].ToString());
            }
            #endregion


        }

        /// <summary>
        /// 下推一对一的单子（不需要合并）
        /// </summary>
        /// <param name="e">当前事件</param>
        /// <param name="modelProxy">当前模式</param>
        /// <param name="srcEntryCollection">源单据体集合</param>
        /// <param name="entryCollection">目标单据体集合</param>
        private void SetEntryWithoutGroup(CreateLinkEventArgs e, AbstractDynamicFormModel modelProxy, DynamicObjectCollection srcEntryCollection, DynamicObjectCollection entryCollection)
        {
            // The collection starts empty, so the row created at index is the one reached through
            // entryCollection[index].
            int index = 0;
            foreach (DynamicObject data in srcEntryCollection)
            {
                Entity ety = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals("REFUNDBILLENTRY", StringComparison.OrdinalIgnoreCase));
                modelProxy.CreateNewEntryRow(ety, index);
                // The posting flag comes from the pay organization's system parameter, and the
                // posting date from the head Date.
                entryCollection[index]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(base.Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                entryCollection[index]["FPOSTDATE"] = modelProxy.DataObject["Date"];
                decimal realRefundAmountFor = data.GetValue<decimal>("REALREFUNDAMOUNT");//如果全额退需要退的钱（外币）
                // The settle type is copied only when the source row has one (id > 0); otherwise
                // the new row keeps its default.
                if (Convert.ToInt64(data["SRCSETTLETYPEID_Id"]) > 0)
                {
                    entryCollection[index]["SETTLETYPEID_Id"] = data["SRCSETTLETYPEID_Id"];
                    entryCollection[index]["SETTLETYPEID"] = data["SRCSETTLETYPEID"];
                }
                if (Fpurpose != null)
                {
                    entryCollection[index]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[index]["PURPOSEID"] = Fpurpose;
                }
                entryCollection[index]["REFUNDAMOUNTFOR"] = realRefundAmountFor;
                entryCollection[index]["REALREFUNDAMOUNTFOR"] = realRefundAmountFor;
                entryCollection[index]["REFUNDAMOUNTFOR_E"] = realRefundAmountFor;
                // Two rates apply. REFUNDAMOUNT uses the settle rate and settle rounding, while
                // REALREFUNDAMOUNT and REFUNDAMOUNT_E use ExchangeRate. E.g. 100 with ExchangeRate
                // 7 and settle rate 1 gives 100 and 700.
                decimal realRefundAmount = FieldFormatterUtil.MathRound(realRefundAmountFor * base.ExchangeRate, base.RoundTypeFor, base.famountDigits);
                entryCollection[index]["REFUNDAMOUNT"] = FieldFormatterUtil.MathRound(realRefundAmountFor * base.settleExchangeRate, settleRoundTypeFor, settlefamountDigits);
                entryCollection[index]["REALREFUNDAMOUNT"] = realRefundAmount;
                entryCollection[index]["REFUNDAMOUNT_E"] = realRefundAmount;
                index++;
            }
        }

        /// <summary>
        /// 转换成付款单分录（根据来源分录的结算类型去重）
        /// </summary>
        private void SetEntryByGroupSrcEntry(CreateLinkEventArgs e, AbstractDynamicFormModel modelProxy, DynamicObjectCollection srcEntryCollection, DynamicObjectCollection entryCollection)
        {
           
            //根据结算类型去重
            var filtedData = srcEntryCollection.Distinct<DynamicObject>(new SrcEntryComparer("SRCSETTLETYPEID_Id"));
            // Each settle-type row kept by the comparer yields one target entry.
            int index = 0;
            foreach (var data in filtedData)
            {
                Entity ety = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals("REFUNDBILLENTRY", StringComparison.OrdinalIgnoreCase));
                modelProxy.CreateNewEntryRow(ety, index);
                // Sums every source row whose settle type id matches as a string. E.g. rows (3,
                // 40), (3, 60) and (5, 20) give entries of 100 and 20.
                var sum = srcEntryCollection.Where(d => d["SRCSETTLETYPEID_Id"].ToString() == data["SRCSETTLETYPEID_Id"].ToString()).Sum(d => Convert.ToDecimal(d["REALREFUNDAMOUNT"]));
                entryCollection[index]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(base.Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                entryCollection[index]["FPOSTDATE"] = modelProxy.DataObject["Date"];
                if (Convert.ToInt64(data["SRCSETTLETYPEID_Id"]) > 0)
                {
                    entryCollection[index]["SETTLETYPEID_Id"] = data["SRCSETTLETYPEID_Id"];
                    entryCollection[index]["SETTLETYPEID"] = data["SRCSETTLETYPEID"];
                }
                if (Fpurpose != null)
                {
                    entryCollection[index]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[index]["PURPOSEID"] = Fpurpose;
                }
                entryCollection[index]["REFUNDAMOUNTFOR"] = sum;
                entryCollection[index]["REALREFUNDAMOUNTFOR"] = sum;
                entryCollection[index]["REFUNDAMOUNTFOR_E"] = sum;
                decimal realRefundAmount = FieldFormatterUtil.MathRound(sum * base.ExchangeRate, base.RoundTypeFor, base.famountDigits);
                entryCollection[index]["REFUNDAMOUNT"] = FieldFormatterUtil.MathRound(sum * base.settleExchangeRate, settleRoundTypeFor, settlefamountDigits);
                entryCollection[index]["REALREFUNDAMOUNT"] = realRefundAmount;
                entryCollection[index]["REFUNDAMOUNT_E"] = realRefundAmount;
                index++;
            }
        }

        /// <summary>
        /// Only supplier-typed units change. Each supplier id is replaced with the supplier found
        /// by GetSupplier for that id and the bill's pay organization. A non-positive contact unit
        /// id returns before the pay unit is looked at.
        /// </summary>
        private void SetContactUnitAndPayUnit(DynamicObject dataEntity, CreateLinkEventArgs e)
        {
            DynamicObject[] supplier = null;
            int unitId = 0, payUintId = 0;//往来单位，付款单位
            if (dataEntity.GetValue<string>("CONTACTUNITTYPE").Equals("BD_Supplier", StringComparison.OrdinalIgnoreCase))
            {
                unitId = dataEntity.GetValue<int>("CONTACTUNIT_Id");
                if (unitId <= 0) return;
                // The result stays in supplier so the pay unit can reuse it when both ids are
                // equal.
                supplier = GetSupplier(dataEntity, unitId);
                if (supplier != null && supplier.Length > 0)
                {
                    dataEntity["CONTACTUNIT_Id"] = supplier[0]["Id"];
                    dataEntity["CONTACTUNIT"] = supplier[0];
                }
                else
                {
                    // With no match the id is set to 0 and the reference is cleared.
                    dataEntity["CONTACTUNIT_Id"] = 0;
                    dataEntity["CONTACTUNIT"] = null;
                }
            }
            if (dataEntity.GetValue<string>("PAYUNITTYPE").Equals("BD_Supplier", StringComparison.OrdinalIgnoreCase))
            {
                payUintId = dataEntity.GetValue<int>("PAYUNIT_Id");
                if (payUintId <= 0) return;
                // If the contact unit was not a supplier, unitId is still 0, so any positive pay
                // unit id does its own lookup.
                if (payUintId != unitId)
                {
                    supplier = GetSupplier(dataEntity, payUintId);
                }
                if (supplier != null && supplier.Length > 0)
                {
                    dataEntity["PAYUNIT_Id"] = supplier[0]["Id"];
                    dataEntity["PAYUNIT"] = supplier[0];
                }
                else
                {
                    dataEntity["PAYUNIT_Id"] = 0;
                    dataEntity["PAYUNIT"] = null;
                }

            }

        }


        /// <summary>
        /// Loads supplier records whose FCORRESPONDORGID equals the given id and whose FUseOrgId is
        /// the bill's pay organization; callers use only the first.
        /// </summary>
        private DynamicObject[] GetSupplier(DynamicObject dataEntity, int orgId)
        {
            FormMetadata metadataPayable = MetaDataServiceHelper.Load(this.Context, "BD_Supplier", true) as FormMetadata;
            OQLFilter oqlFilter = new OQLFilter();
            oqlFilter.Add(new OQLFilterHeadEntityItem
            {
                EntityKey = "FBillHead",
                FilterString = string.Format("FCORRESPONDORGID={0} and FUseOrgId={1}", orgId, Convert.ToInt32(dataEntity["FPAYORGID_Id"]))
            });
            DynamicObject[] Supplierdd = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(this.Context, metadataPayable.BusinessInfo, null, oqlFilter);
            return Supplierdd;
        }
    }
}
