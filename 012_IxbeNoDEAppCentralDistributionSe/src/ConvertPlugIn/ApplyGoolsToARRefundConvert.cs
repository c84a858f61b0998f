/*
 * Converts store goods requisition bills into receipt refund bills by filling each generated
 * refund bill head and rebuilding its refund entry rows from the source entry rows. The work
 * happens in OnAfterCreateLink, after the base converter has created the target bills and links.
 * For each target head it resolves the exchange rates, the customer units and the payment purpose,
 * clears the mapped entries, and then creates one entry per source row or one per settlement type.
 * Header totals are then recomputed from the new entries. The other event overrides only pass
 * through to the base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Kingdee.BOS;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.FIN.CN.App.Core;
using System.Linq;
using IxbeNo.FIN.CN.App.ServicePlugIn;
using IxbeNo.FIN.CN.App.ServicePlugIn.BillConvertPlugIn;
using Kingdee.BOS.Core;
using IxbeNo.FIN.Core;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Util;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.ConvertPlugIn
{
    /// <summary>
    /// 门店要货申请单-收款退款单单据转换插件
    /// </summary>
    [Description("门店要货申请单-收款退款单单据转换插件")]
    [Kingdee.BOS.Util.HotUpdate]
    public class ApplyGoolsToARRefundConvert : AbstractCNCommonConvert
    {
        /// <summary>
        /// Entity key of the target refund detail entry, which is cleared and rebuilt for every
        /// target bill.
        /// </summary>
        protected const string REFUNDBILLENTRY = "REFUNDBILLENTRY";

        /// <summary>
        /// Entity key of the source-entry collection whose REALREFUNDAMOUNT values feed the new
        /// detail rows and the validation total.
        /// </summary>
        protected const string REFUNDBILLSRCENTRY = "REFUNDBILLSRCENTRY";
        /// <summary>
        /// FID rows of the enabled payment purposes matching GetPurPose's filter, refreshed on each
        /// OnAfterCreateLink call.
        /// </summary>
        private DynamicObjectCollection purpose;
        /// <summary>
        /// Captures the target business info at the start of OnAfterCreateLink.
        /// </summary>
        private BusinessInfo binfo;
        protected Dictionary<string, DynamicObject> settleTypeMap = new Dictionary<string, DynamicObject>();

        /// <summary>
        /// 1. 初始化
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitVariable(InitVariableEventArgs e)
        {
            // Adds no behaviour beyond the base converter's initialization.
            base.OnInitVariable(e);
        }

        /// <summary>
        /// 2.单据转换前事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnQueryBuilderParemeter(QueryBuilderParemeterEventArgs e)
        {
            base.OnQueryBuilderParemeter(e);
        }

        /// <summary>
        /// 3.单据转换映射前事件，可修改Silent属性进行静默转换。
        /// 当一张源单需要对应多个下游单据时复写此方法，根据单据转换方案的下游单据进行判断，不需要修改单据转换方案,以应收应付为例：
        /// 一个销售出库单对应3个应收单，1个收款单和2个核销记录，调整4个下游单据生成顺序，核销记录→应收单1→应收单2→应收单3→收款单
        /// </summary>
        /// <param name="e"></param>
        public override void OnBeforeFieldMapping(BeforeFieldMappingEventArgs e)
        {
            base.OnBeforeFieldMapping(e);
        }

        /// <summary>
        /// 4.单据转换映射规则特别复杂无法通过界面进行配置时复写此事件，比如汇总一张源单的分录转换后单据的分录作为同一行次或者拆分一行源单分录拆分到目的单的不同单据的明细中
        /// </summary>
        /// <param name="e"></param>
        public override void OnFieldMapping(FieldMappingEventArgs e)
        {
            base.OnFieldMapping(e);
        }
        #region 获取款项类型
        private void GetPurPose()
        {
            // Builds a query on the receipt/payment purpose form that returns only FID values for
            // audited, non-forbidden records matching the fixed filter values below.
            QueryBuilderParemeter paramter = new QueryBuilderParemeter();
            paramter.FormId = "CN_RECPAYPURPOSE";
            paramter.SelectItems = SelectorItemInfo.CreateItems("FID");
            paramter.FilterClauseWihtKey = string.Format(" FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND FRECPAYTYPE='{0}' AND FBUSINESSTYPE='{1}' AND FFINMANEGEMENT='{2}'",
                    0,
                    3,
                    1);
            this.purpose = QueryServiceHelper.GetDynamicObjectCollection(this.Context, paramter);
            if (this.purpose != null && this.purpose.Count > 0)
            {
                // Fpurpose is kept only when its id appears among the queried FIDs; it is then
                // reloaded as a full CN_RECPAYPURPOSE object so entries can store both the id and
                // the object.
                if (this.Fpurpose != null && this.purpose.Select(o => Convert.ToInt64(o["FID"])).ToList().Contains(Convert.ToInt64(this.Fpurpose["id"])))
                {
                    this.Fpurpose = this.Fpurpose == null ? null : CNCommonFunction.GetDynamicObjectByID(this.Context, "CN_RECPAYPURPOSE", Convert.ToInt64(this.Fpurpose["id"]));
                }
                else
                {
                    // A purpose outside the allowed set is dropped, and the entries are then left
                    // without PURPOSEID.
                    this.Fpurpose = null;
                }
            }
            else
            {
                this.Fpurpose = null;
            }
        }
        #endregion 获取款项类型
        /// <summary>
        /// 5.单据转换映射后事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            // Stored before calling the base so this instance holds the target metadata throughout
            // the rest of the event.
            this.binfo = e.TargetBusinessInfo;
            base.OnAfterCreateLink(e);
            ExtendedDataEntity[] targetBillObjs = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            DynamicFormModelProxy model = base.GetModelProxy(e);
            // This runs before GetPurPose because GetPurPose validates and reloads whatever
            // Fpurpose holds afterwards.
            this.GetBillTypeFpurosId(targetBillObjs);

            GetPurPose();

            foreach (var item in targetBillObjs)
            {
                // Points the model proxy at the current bill so that CreateNewEntryRow in the
                // entry builders adds rows to this bill's entry collection.
                model.DataObject = item.DataEntity;
                base.GetMainBookAndExchange(item);
                base.GetSettleExchange(item);
                SetContactUnitAndPayUnit(model.DataObject, e);
                // The merge flag is read per bill from the paying organization's system parameter,
                // so bills in one batch can take different entry-building paths.
                base.IsGroupSrcEntry = base.GetGroupFlagBySysParam(e.Context, Convert.ToInt64(item.DataEntity["FPAYORGID_ID"]));// 系统参数控制下是否启用源分录合并逻辑
                DynamicObjectCollection entryCollection = item.DataEntity[REFUNDBILLENTRY] as DynamicObjectCollection;
                if (entryCollection != null && entryCollection.Count > 0)
                {
                    // Entries produced by the field mapping are discarded so that the builders can
                    // create rows from index 0 and address them as entryCollection[i].
                    entryCollection.Clear();
                }
                DynamicObjectCollection srcEntryCollection = item.DataEntity[REFUNDBILLSRCENTRY] as DynamicObjectCollection;
                // Sums the source refund amounts to reject non-positive totals, e.g. rows of 30
                // and -30 give 0 and the conversion throws.
                decimal totalReffund = srcEntryCollection.Sum(c => c.GetValue<decimal>("REALREFUNDAMOUNT"));
                if (totalReffund <= 0)
                {
                    throw new KDException(string.Empty, ResManager.LoadKDString("非常抱歉，不满足条件：可下推的金额合计需要小于0。。", "003257000004021", SubSystemType.FIN));
                }
                if (base.IsGroupSrcEntry)//合并相同内容的源分录
                {
                    this.SetEntryByGroupSrcEntry(e, model, srcEntryCollection, entryCollection);
                }
                else
                {
                    this.SetEntryWithoutGroup(e, model, srcEntryCollection, entryCollection);
                }
                // Recomputed from the rebuilt entries so header totals match exactly what the
                // entries hold in either path.
                totalReffund = entryCollection.Sum(c => c.GetValue<decimal>("REFUNDAMOUNTFOR"));
                model.DataObject["MAINBOOKCURRID_Id"] = MainbookCurrency;
                if (MainbookCurrency > 0)
                {
                    model.DataObject["MAINBOOKCURRID"] = CNServiceCommonFun.GetDynamicObject(this.Context, "BD_Currency", this.MainbookCurrency);
                }
                model.DataObject["EXCHANGERATE"] = this.ExchangeRate;
                model.DataObject["SETTLERATE"] = this.settleExchangeRate;
                model.DataObject["REFUNDTOTALAMOUNTFOR"] = totalReffund;
                model.DataObject["REALREFUNDAMOUNTFOR"] = totalReffund;
                model.DataObject["REFUNDAMOUNTFOR_H"] = totalReffund;
                // Local-currency header amount uses the main-book rate, e.g. 100 at rate 6.5 gives
                // 650, rounded with the base RoundTypeFor and famountDigits.
                model.DataObject["REFUNDAMOUNT_H"] = FieldFormatterUtil.MathRound(totalReffund * ExchangeRate, RoundTypeFor, famountDigits);
                // Compares the organization ids as strings; true when the paying and settlement
                // organizations are the same.
                model.DataObject["FISSAMEORG"] = (model.DataObject["FPAYORGID_Id"].ToString() == model.DataObject["SETTLEORGID_Id"].ToString());
            }
        }

        /// <summary>
        /// Creates one refund entry row per source entry row, in source order, copying the source
        /// settlement type and amount and applying the shared Fpurpose.
        /// </summary>
        private void SetEntryWithoutGroup(CreateLinkEventArgs e, DynamicFormModelProxy modelProxy, DynamicObjectCollection srcEntryCollection, DynamicObjectCollection entryCollection)
        {
            int i = 0;
            foreach (var src in srcEntryCollection)
            {
                Entity entity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals(REFUNDBILLENTRY,StringComparison.OrdinalIgnoreCase));
                // The new row is expected at index i, which holds because the collection was
                // cleared and rows are added sequentially.
                modelProxy.CreateNewEntryRow(entity, i);
                // Posting flag is looked up from the paying organization's system parameter for
                // every row.
                entryCollection[i]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(this.Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                entryCollection[i]["FPOSTDATE"] = modelProxy.DataObject["Date"];
                decimal i_rectAmount = src.GetValue<decimal>("REALREFUNDAMOUNT");
                // A source settlement type id of 0 or less leaves the entry's settlement type
                // unset.
                if (Convert.ToInt64(src["SRCSETTLETYPEID_Id"]) > 0)
                {
                    entryCollection[i]["SETTLETYPEID_ID"] = src["SRCSETTLETYPEID_ID"];
                    entryCollection[i]["SETTLETYPEID"] = src["SRCSETTLETYPEID"];
                }
                if (Fpurpose != null)
                {
                    entryCollection[i]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[i]["PURPOSEID"] = Fpurpose;
                }
                entryCollection[i]["REFUNDAMOUNTFOR"] = i_rectAmount;
                entryCollection[i]["REALREFUNDAMOUNTFOR"] = i_rectAmount;
                entryCollection[i]["REFUNDAMOUNTFOR_E"] = i_rectAmount;
                // Every generated row gets RecType "0" along with identical amount, actual amount
                // and entry-amount values.
                entryCollection[i]["RecType"] = "0";
                i++;
            }
        }

        /// <summary>
        /// Merges source rows by settlement type id, giving one entry per distinct type. For
        /// example, rows with types 5, 5 and 0 and amounts 30, 20 and 10 become an entry of 50 with
        /// type 5 and an entry of 10 with no settlement type.
        /// </summary>
        private void SetEntryByGroupSrcEntry(CreateLinkEventArgs e, DynamicFormModelProxy modelProxy, DynamicObjectCollection srcEntryCollection, DynamicObjectCollection entryCollection)
        {
            //按收款方式分组
            var dict = srcEntryCollection.GroupBy(x => Convert.ToInt64(x["SRCSETTLETYPEID_Id"])).ToDictionary(x => x.Key, x => x.ToList());
            int i = 0;
            foreach (KeyValuePair<Int64, List<DynamicObject>> src in dict)
            {
                Entity entity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals(REFUNDBILLENTRY, StringComparison.OrdinalIgnoreCase));
                modelProxy.CreateNewEntryRow(entity, i);
                entryCollection[i]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(this.Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                entryCollection[i]["FPOSTDATE"] = modelProxy.DataObject["Date"];
                decimal i_rectAmount = src.Value.Sum(x => Convert.ToDecimal(x["REALREFUNDAMOUNT"]));
                // All rows in a group share the settlement id, so the first row supplies the type
                // object.
                if (Convert.ToInt64(src.Value[0]["SRCSETTLETYPEID_ID"]) > 0)
                {
                    entryCollection[i]["SETTLETYPEID_ID"] = src.Value[0]["SRCSETTLETYPEID_ID"];
                    entryCollection[i]["SETTLETYPEID"] = src.Value[0]["SRCSETTLETYPEID"];
                }
                if (Fpurpose != null)
                {
                    entryCollection[i]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[i]["PURPOSEID"] = Fpurpose;
                }
                entryCollection[i]["REFUNDAMOUNTFOR"] = i_rectAmount;
                entryCollection[i]["REALREFUNDAMOUNTFOR"] = i_rectAmount;
                entryCollection[i]["REFUNDAMOUNTFOR_E"] = i_rectAmount;
                entryCollection[i]["RecType"] = "0";
                i++;
            }
        }
        /// <summary>
        /// 为应收单对象的往来单位和付款单位赋值
        /// </summary>
        /// <param name="dataEntity">应收单对象</param>
        private void SetContactUnitAndPayUnit(DynamicObject dataEntity, CreateLinkEventArgs e)
        {
            DynamicObject[] contactUnit = null;
            int contactUnitId = 0;
            int rectUnitId = 0;
            // Customer-type contact units are replaced by the customer found through GetCustomer;
            // if none is found, the unit is cleared to 0 and null.
            if (dataEntity.GetValue<string>("CONTACTUNITTYPE").Equals("BD_Customer", StringComparison.OrdinalIgnoreCase))
            {
                contactUnitId = dataEntity.GetValue<int>("CONTACTUNIT_Id");
                if (contactUnitId <= 0)
                {
                    // Returning here also skips the paying-unit step below.
                    return;
                }
                contactUnit = GetCustomer(dataEntity, contactUnitId);
                if (contactUnit != null && contactUnit.Length > 0)
                {
                    dataEntity["CONTACTUNIT_Id"] = contactUnit[0]["Id"];
                    dataEntity["CONTACTUNIT"] = contactUnit[0];
                }
                else
                {
                    dataEntity["CONTACTUNIT_Id"] = 0;
                    dataEntity["CONTACTUNIT"] = null;
                }
            }
            if (dataEntity.GetValue<string>("RECTUNITTYPE").Equals("BD_Customer", StringComparison.OrdinalIgnoreCase))
            {
                rectUnitId = dataEntity.GetValue<int>("RECTUNIT_Id");
                if (rectUnitId <= 0)
                {
                    return;
                }
                // When the paying unit id equals the contact unit id, the customer already loaded
                // for the contact unit is reused instead of queried again.
                if (rectUnitId != contactUnitId)
                {
                    contactUnit = GetCustomer(dataEntity, rectUnitId);
                }
                if (contactUnit != null && contactUnit.Length > 0)
                {
                    dataEntity["RECTUNIT_Id"] = contactUnit[0]["Id"];
                    dataEntity["RECTUNIT"] = contactUnit[0];
                }
                else
                {
                    dataEntity["RECTUNIT_Id"] = 0;
                    dataEntity["RECTUNIT"] = null;
                }
            }
        }

        /// <summary>
        /// Loads customer objects whose corresponding organization equals the given id and whose
        /// use organization is the bill's paying organization; the results replace the contact or
        /// paying unit ids.
        /// </summary>
        private DynamicObject[] GetCustomer(DynamicObject dataEntity, Int32 orgId)
        {
            // 扩展--存储往来户.往来组织对应ID=往来单位ID
            var formobj = MetaDataServiceHelper.Load(Context, "BD_Customer", true) as FormMetadata;
            OQLFilter filter = new OQLFilter();
            filter.Add(new OQLFilterHeadEntityItem
            {
                EntityKey = "FBillHead",
                FilterString = string.Format("FCORRESPONDORGID={0} and FUseOrgId={1}", orgId, Convert.ToInt32(dataEntity["FPAYORGID_Id"]))
            });
            // Returns every matching customer; callers use only the first element.
            var retObjs = BusinessDataServiceHelper.Load(Context, formobj.BusinessInfo, null, filter);
            return retObjs;
        }
    }
}
