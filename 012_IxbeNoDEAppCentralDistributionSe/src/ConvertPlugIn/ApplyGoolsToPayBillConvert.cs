/*
 * Builds the pay bill's entry rows and header amounts when store goods request bills are pushed
 * down to pay bills. OnAfterCreateLink checks the carried payment purpose once against the enabled
 * purpose records. Then, for each target bill, it loads exchange data, resolves supplier contact
 * and payee units, and throws away the mapped entry rows. It rebuilds them from the source-entry
 * rows in one of three ways: one row per source row, one row per settlement type, or one row per
 * settlement type, purpose and cost combination. Header totals are then derived from the rebuilt
 * rows. The helpers share the model proxy, which points at the current bill, and the Fpurpose
 * field as GetPurPose leaves it.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.FIN.App.Core;
using IxbeNo.FIN.CN.App.Core;
using IxbeNo.FIN.CN.App.ServicePlugIn;
using IxbeNo.FIN.CN.App.ServicePlugIn.BillConvertPlugIn;
using IxbeNo.FIN.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.ConvertPlugIn
{
    /// <summary>
    /// 门店要货申请单(由门店下推生成)-付款单
    /// </summary>
    [Kingdee.BOS.Util.HotUpdate]
    [Description("门店要货申请单-付款单单据转换插件")]
    public class ApplyGoolsToPayBillConvert : AbstractCNCommonConvert
    {
        /// <summary>
        /// 可用的收付款用途
        /// </summary>
        DynamicObjectCollection purpose = null;

        protected Dictionary<string, DynamicObject> settleTypeMap = new Dictionary<string, DynamicObject>();

        /// <summary>
        /// These overrides, like AfterConvert below, only call the base implementation, so the
        /// inherited conversion behaviour applies unchanged at these stages.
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



        public override void OnFieldMapping(FieldMappingEventArgs e)
        {
            base.OnFieldMapping(e);
        }

        /// <summary>
        /// 收付款目的
        /// </summary>
        private void GetPurPose()
        {
            // Only FID is selected because the result is used just to test whether the carried
            // purpose id is among the purpose records that pass the status and type filter.
            QueryBuilderParemeter query = new QueryBuilderParemeter
            {
                FormId = "CN_RECPAYPURPOSE",
                SelectItems = SelectorItemInfo.CreateItems("FID"),
                FilterClauseWihtKey = string.Format(" FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND FRECPAYTYPE='{0}' AND FBUSINESSTYPE='{1}' AND FFINMANEGEMENT='{2}'", 1, 3, 1)
            };
            purpose = QueryServiceHelper.GetDynamicObjectCollection(this.Context, query);
            // Fpurpose is kept only when it is non-null and its id is in the query result; it is
            // then replaced by the full purpose record loaded by that id. A null or empty result
            // always clears it.
            if (purpose != null && purpose.Count > 0)
            {
                // 检查Fpurpose是否在purpose集合中
                if (Fpurpose == null || !purpose.Select(o => Convert.ToInt64(o["FID"])).ToList().Contains(Convert.ToInt64(Fpurpose["id"])))
                {
                    // 如果不在携带的purpose等于空
                    Fpurpose = null;
                }
                else
                {
                    // 如果在，就获取实体
                    Fpurpose = (Fpurpose == null) ? null : CNCommonFunction.GetDynamicObjectByID(this.Context, "CN_RECPAYPURPOSE", Convert.ToInt64(Fpurpose["id"]));
                }
            }
            else
            {
                Fpurpose = null;
            }
        }

        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
        }

        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            // The stored business info and the steps below come after the base call, so they work
            // on target entities that base linking has already produced.
            binfo = e.TargetBusinessInfo;
            base.OnAfterCreateLink(e);
            // Each head entity is one target pay bill, and everything in the loop runs per bill.
            ExtendedDataEntity[] targetBillHead = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            DynamicFormModelProxy modelProxy = this.GetModelProxy(e);
            //获取单据类型
            GetBillTypeFpurosId(targetBillHead);
            // 获取收付款目的
            this.GetPurPose();
            // The purpose check ran once before this loop, so every bill in the batch is filled
            // from the same Fpurpose value.
            foreach (ExtendedDataEntity dataEntity in targetBillHead)
            {
                // The proxy must point at this bill before the helpers run, because
                // CreateNewEntryRow and the field reads in the Set* methods act on the proxy's
                // data object.
                modelProxy.DataObject = dataEntity.DataEntity;
                //获取核算本位币，注意：设置fxbase，settlecurrid，base，settlecurrid需要此值。
                base.GetMainBookAndExchange(dataEntity);
                //获取结算本位币，注意：设置fsettleexchangetypeid,fsettleorgid,settlecurrid需要此值.
                base.GetSettleExchange(dataEntity);
                //向往来单位，付款单位赋值。
                this.SetContactUnitAndPayUnit(modelProxy.DataObject, e);
                // Both group flags are read by the bill's pay organization and stored on the base
                // class, so bills in one batch can take different entry-building paths below.
                base.IsGroupSrcEntry = base.GetGroupFlagBySysParam(
                    e.Context
                    , Convert.ToInt64(dataEntity.DataEntity["FPAYORGID_ID"]));

                base.IsGroupSrcItem = base.GetIsGroupBySrcItem(
                    e.Context
                    , Convert.ToInt64(dataEntity.DataEntity["FPAYORGID_ID"]));

                /**
                 * 1、根据表体结算方式，生成表体分录的结算方式、收付款分类等字段
                 * 2、根据转换参数，确定是否按结算方式需要对不同行状态的数据源单据的分录汇总生成付款单分录
                 */

                DynamicObjectCollection entryCollection = dataEntity.DataEntity["PAYBILLENTRY"] as DynamicObjectCollection;
                if (entryCollection != null && entryCollection.Count > 0)
                {
                    // Rows produced by field mapping are discarded here; otherwise they would stay
                    // beside the rebuilt rows and be counted again in the header total summed
                    // after the entries are built.
                    entryCollection.Clear();
                }

                DynamicObjectCollection srcEntryCollection = dataEntity.DataEntity["PAYBILLSRCENTRY"] as DynamicObjectCollection;

                //可下推金额合计需大于0
                decimal srcTotalAmount = srcEntryCollection.Sum(c => c.GetValue<decimal>("REALPAYAMOUNT"));
                // The check is on the total over all source entries of this bill, so individual
                // rows may be zero or negative as long as the sum is positive; otherwise the whole
                // conversion stops with a KDException.
                if (srcTotalAmount <= 0)
                {
                    throw new KDException("", ResManager.LoadKDString("非常抱歉，不满足条件：可下推的金额合计需要大于0。", "003257000004003", SubSystemType.FIN, new object[0]));
                }

                // The source-item flag is tested first, so when both flags are on, the three-key
                // grouping wins over grouping by settlement type alone.
                if (base.IsGroupSrcItem)
                {
                    SetEntryByGroupSrcItem(e, modelProxy, srcEntryCollection, entryCollection);
                }
                else if (base.IsGroupSrcEntry)
                {
                    SetEntryByGroupSrcEntry(e, modelProxy, srcEntryCollection, entryCollection);
                }
                else
                {
                    SetEntryWithoutGroup(e, modelProxy, srcEntryCollection, entryCollection);
                }

                //6.给核心业务字段赋值。应收(登记应付，单据金额)
                decimal PayTotalAmount = entryCollection.Sum(c => c.GetValue<decimal>("PAYTOTALAMOUNTFOR"));
                //核算本位币
                modelProxy.DataObject["MAINBOOKID_Id"] = this.MainbookCurrency;
                // The currency record is loaded only for a positive id; otherwise only the id
                // field is written.
                if (MainbookCurrency > 0)
                {
                    modelProxy.DataObject["MAINBOOKID"] = CNServiceCommonFun.GetDynamicObject(this.Context, "BD_Currency", this.MainbookCurrency);
                }
                modelProxy.DataObject["EXCHANGERATE"] = this.ExchangeRate;
                modelProxy.DataObject["SETTLERATE"] = this.settleExchangeRate;
                // Header local amounts are rounded from the summed foreign total, not summed from
                // rounded rows. For example, three rows of 1.00 at rate 0.3333 with two digits
                // give row amounts of 0.33 each (0.99 in all), while the header gets 3.00 × 0.3333
                // = 0.9999, rounded to 1.00.
                modelProxy.DataObject["PAYTOTALAMOUNT"] = FieldFormatterUtil.MathRound(PayTotalAmount * this.settleExchangeRate, this.settleRoundTypeFor, this.settlefamountDigits);
                modelProxy.DataObject["REALPAYAMOUNT_H"] = FieldFormatterUtil.MathRound(PayTotalAmount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                modelProxy.DataObject["PAYAMOUNT"] = FieldFormatterUtil.MathRound(PayTotalAmount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                // The three foreign-currency header fields all take the unrounded sum of the
                // entries' PAYTOTALAMOUNTFOR.
                modelProxy.DataObject["PAYTOTALAMOUNTFOR"] = PayTotalAmount;
                modelProxy.DataObject["REALPAYAMOUNTFOR"] = PayTotalAmount;
                modelProxy.DataObject["PAYAMOUNTFOR"] = PayTotalAmount;

                //判断是否来自同一组织
                modelProxy.DataObject["FISSAMEORG"] = modelProxy.DataObject["FPAYORGID_Id"].ToString() == modelProxy.DataObject["SETTLEORGID_Id"].ToString();
            }
        }

        /// <summary>
        /// 设置分录-无分组
        /// </summary>
        /// <param name="e"></param>
        /// <param name="modelProxy"></param>
        /// <param name="srcEntryCollection"></param>
        /// <param name="entryCollection"></param>
        private void SetEntryWithoutGroup(CreateLinkEventArgs e,
            DynamicFormModelProxy modelProxy,
            DynamicObjectCollection srcEntryCollection,
            DynamicObjectCollection entryCollection)
        {
            //生成表体数据
            int rowCount = 0;
            String sRectUnitType = Convert.ToString(modelProxy.DataObject["RECTUNITTYPE"]);
            //每条源单分录新建一条目标单分录
            foreach (DynamicObject row in srcEntryCollection)
            {
                // The entry entity is looked up again on every pass. The writes that follow assume
                // that CreateNewEntryRow places the new row at index rowCount of entryCollection,
                // which is why rowCount starts at 0 and rises by one per row.
                Entity entryBfEntity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals("PAYBILLENTRY", StringComparison.OrdinalIgnoreCase));
                modelProxy.CreateNewEntryRow(entryBfEntity, rowCount);

                //是否生成凭证
                entryCollection[rowCount]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(this.Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                //凭证日期(单据日期)
                entryCollection[rowCount]["FPOSTDATE"] = modelProxy.DataObject["Date"];
                //入账类型
                entryCollection[rowCount]["FRuZhangType"] = "1";
                // Each source row's REALPAYAMOUNT is copied as is; no grouping or summing happens
                // on this path.
                decimal realPayAmount = row.GetValue<decimal>("REALPAYAMOUNT");
                // The settlement type is copied only for a positive source id; otherwise the new
                // row keeps its default value.
                if (Convert.ToInt64(row["SRCSETTLETYPEID_Id"]) > 0)
                {
                    entryCollection[rowCount]["SETTLETYPEID_Id"] = row["SRCSETTLETYPEID_Id"];
                    entryCollection[rowCount]["SETTLETYPEID"] = row["SRCSETTLETYPEID"];
                }
                if (Fpurpose != null)
                {
                    entryCollection[rowCount]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[rowCount]["PURPOSEID"] = Fpurpose;
                }
                // Cost is copied unconditionally on this path, whereas the three-key path copies
                // it only for a positive id.
                entryCollection[rowCount]["FCOSTID"] = row["SRCCOSTID"];
                entryCollection[rowCount]["FCOSTID_ID"] = row["SRCCOSTID_ID"];
                entryCollection[rowCount]["PAYTOTALAMOUNTFOR"] = realPayAmount;
                entryCollection[rowCount]["SETTLEPAYAMOUNTFOR"] = realPayAmount;
                entryCollection[rowCount]["REALPAYAMOUNTFOR"] = realPayAmount;
                entryCollection[rowCount]["PAYAMOUNTFOR_E"] = realPayAmount;
                // The four foreign fields get the raw amount. PAYTOTALAMOUNT uses the settlement
                // rate and rounding, and the other three local fields use the main-book rate. For
                // example, 100 at ExchangeRate 6.5 with two digits gives 650.00, while
                // settleExchangeRate 1 gives a PAYTOTALAMOUNT of 100.
                entryCollection[rowCount]["PAYTOTALAMOUNT"] = FieldFormatterUtil.MathRound(realPayAmount * this.settleExchangeRate, this.settleRoundTypeFor, this.settlefamountDigits);
                entryCollection[rowCount]["SETTLEPAYAMOUNT"] = FieldFormatterUtil.MathRound(realPayAmount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                entryCollection[rowCount]["REALPAYAMOUNT"] = FieldFormatterUtil.MathRound(realPayAmount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                entryCollection[rowCount]["PAYAMOUNT_E"] = FieldFormatterUtil.MathRound(realPayAmount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                rowCount++;
            }
        }

        /// <summary>
        /// 设置分录-按结算方式分组
        /// </summary>
        /// <param name="e"></param>
        /// <param name="modelProxy"></param>
        /// <param name="srcEntryCollection"></param>
        /// <param name="entryCollection"></param>
        private void SetEntryByGroupSrcEntry(CreateLinkEventArgs e,
            DynamicFormModelProxy modelProxy,
            DynamicObjectCollection srcEntryCollection,
            DynamicObjectCollection entryCollection)
        {
            #region - 按结算方式 -

            // Distinct keeps one representative row per settlement type id as judged by
            // SrcEntryComparer. The representative supplies the type id and object; the amount is
            // summed separately below.
            IEnumerable<DynamicObject> result = srcEntryCollection.Distinct(new SrcEntryComparer("SRCSETTLETYPEID_Id"));
            string sRectUnitType = Convert.ToString(modelProxy.DataObject["RECTUNITTYPE"]);
            //生成表体数据
            int rowCount = 0;
            //每种结算方式新建一条目标单分录
            foreach (DynamicObject data in result)
            {
                Entity entryBfEntity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals("PAYBILLENTRY", StringComparison.OrdinalIgnoreCase));
                modelProxy.CreateNewEntryRow(entryBfEntity, rowCount);
                // Rows are matched by comparing the ids' string forms. For example, source rows
                // (type 5, 100), (type 5, 50) and (type 7, 30) produce two entries, of 150 and 30.
                decimal payamount = srcEntryCollection.Where(d => d["SRCSETTLETYPEID_Id"].ToString() == data["SRCSETTLETYPEID_Id"].ToString()).Sum(d => Convert.ToDecimal(d["REALPAYAMOUNT"]));
                //是否生成凭证
                entryCollection[rowCount]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(this.Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                //凭证日期(单据日期)
                entryCollection[rowCount]["FPOSTDATE"] = modelProxy.DataObject["Date"];
                //入账类型
                entryCollection[rowCount]["FRuZhangType"] = "1";
                // The settlement type is copied only when the group's id is positive. Purpose
                // always comes from Fpurpose, and cost is not set on this path.
                if (Convert.ToInt64(data["SRCSETTLETYPEID_Id"]) > 0)
                {
                    entryCollection[rowCount]["SETTLETYPEID_Id"] = data["SRCSETTLETYPEID_Id"];
                    entryCollection[rowCount]["SETTLETYPEID"] = data["SRCSETTLETYPEID"];
                }
                if (Fpurpose != null)
                {
                    entryCollection[rowCount]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[rowCount]["PURPOSEID"] = Fpurpose;
                }
                entryCollection[rowCount]["PAYTOTALAMOUNTFOR"] = payamount;
                entryCollection[rowCount]["SETTLEPAYAMOUNTFOR"] = payamount;
                entryCollection[rowCount]["REALPAYAMOUNTFOR"] = payamount;
                entryCollection[rowCount]["PAYAMOUNTFOR_E"] = payamount;
                entryCollection[rowCount]["PAYTOTALAMOUNT"] = FieldFormatterUtil.MathRound(payamount * this.settleExchangeRate, this.settleRoundTypeFor, this.settlefamountDigits);
                entryCollection[rowCount]["SETTLEPAYAMOUNT"] = FieldFormatterUtil.MathRound(payamount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                entryCollection[rowCount]["REALPAYAMOUNT"] = FieldFormatterUtil.MathRound(payamount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                entryCollection[rowCount]["PAYAMOUNT_E"] = FieldFormatterUtil.MathRound(payamount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                rowCount++;
            }
            #endregion
        }

        /// <summary>
        /// 按程序参数设置分录-分组-源头创建单据体
        /// </summary>
        /// <param name="e"></param>
        /// <param name="modelProxy"></param>
        /// <param name="srcEntryCollection"></param>
        /// <param name="entryCollection"></param>
        private void SetEntryByGroupSrcItem(CreateLinkEventArgs e,
            DynamicFormModelProxy modelProxy,
            DynamicObjectCollection srcEntryCollection,
            DynamicObjectCollection entryCollection)
        {
            #region - 按结算方式,目的,成本 -

            // One target row is made per distinct combination of settlement type, payment purpose
            // and cost ids in the source entries.
            IEnumerable<DynamicObject> result = srcEntryCollection.Distinct(new SrcEntryComparer(new List<string>()
            {
                "SRCSETTLETYPEID_Id","FPAYPURPOSEID_Id","SRCCOSTID_ID"
            }));
            //生成表体数据
            int rowCount = 0;
            String sRectUnitType = Convert.ToString(modelProxy.DataObject["RECTUNITTYPE"]);
            foreach (DynamicObject data in result)
            {
                Entity entryBfEntity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals("PAYBILLENTRY", StringComparison.OrdinalIgnoreCase));
                modelProxy.CreateNewEntryRow(entryBfEntity, rowCount);
                // The group sum matches all three ids by string form. For example, (5, 2, 9, 40)
                // and (5, 2, 9, 60) merge into 100, while (5, 3, 9, 10) becomes its own row.
                decimal payamount = srcEntryCollection
                    .Where(d =>
                        d["SRCSETTLETYPEID_Id"].ToString() == data["SRCSETTLETYPEID_Id"].ToString() &&
                        d["FPAYPURPOSEID_Id"].ToString() == data["FPAYPURPOSEID_Id"].ToString() &&
                        d["SRCCOSTID_ID"].ToString() == data["SRCCOSTID_ID"].ToString())
                    .Sum(d => Convert.ToDecimal(d["REALPAYAMOUNT"]));

                //是否生成凭证
                entryCollection[rowCount]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(this.Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                //凭证日期(单据日期)
                entryCollection[rowCount]["FPOSTDATE"] = modelProxy.DataObject["Date"];
                //入账类型
                entryCollection[rowCount]["FRuZhangType"] = "1";
                if (Convert.ToInt64(data["SRCSETTLETYPEID_Id"]) > 0)
                {
                    entryCollection[rowCount]["SETTLETYPEID_Id"] = data["SRCSETTLETYPEID_Id"];
                    entryCollection[rowCount]["SETTLETYPEID"] = data["SRCSETTLETYPEID"];
                }
                // The source row's own purpose takes precedence; Fpurpose is the fallback only
                // when the source purpose id is not positive.
                if (Convert.ToInt64(data["FPAYPURPOSEID_Id"]) > 0)
                {
                    entryCollection[rowCount]["PURPOSEID_Id"] = data["FPAYPURPOSEID_Id"];
                    entryCollection[rowCount]["PURPOSEID"] = data["FPAYPURPOSEID"];
                }
                else if (Fpurpose != null)
                {
                    entryCollection[rowCount]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[rowCount]["PURPOSEID"] = Fpurpose;
                }
                // Cost is set only for a positive id, so rows without a cost keep the new row's
                // default value.
                if (Convert.ToInt64(data["SRCCOSTID_ID"]) > 0)
                {
                    entryCollection[rowCount]["FCOSTID_ID"] = data["SRCCOSTID_ID"];
                    entryCollection[rowCount]["FCOSTID"] = data["SRCCOSTID"];
                }
                entryCollection[rowCount]["PAYTOTALAMOUNTFOR"] = payamount;
                entryCollection[rowCount]["SETTLEPAYAMOUNTFOR"] = payamount;
                entryCollection[rowCount]["REALPAYAMOUNTFOR"] = payamount;
                entryCollection[rowCount]["PAYAMOUNTFOR_E"] = payamount;
                entryCollection[rowCount]["PAYTOTALAMOUNT"] = FieldFormatterUtil.MathRound(payamount * this.settleExchangeRate, this.settleRoundTypeFor, this.settlefamountDigits);
                entryCollection[rowCount]["SETTLEPAYAMOUNT"] = FieldFormatterUtil.MathRound(payamount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                entryCollection[rowCount]["REALPAYAMOUNT"] = FieldFormatterUtil.MathRound(payamount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                entryCollection[rowCount]["PAYAMOUNT_E"] = FieldFormatterUtil.MathRound(payamount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                rowCount++;
            }
            #endregion
        }

        /// <summary>
        /// 设置往来单位及付款单位
        /// </summary>
        /// <param name="dataEntity">数据子实体</param>
        /// <param name="e">转换事件对象</param>
        private void SetContactUnitAndPayUnit(DynamicObject dataEntity, CreateLinkEventArgs e)
        {
            DynamicObject[] baseData = null;
            int contactUnitId = 0, rectUnitId = 0;
            // The unit fields are replaced only when their type is BD_Supplier. The incoming id is
            // used as a corresponding-organization key to find the supplier used by the pay
            // organization.
            if (dataEntity.GetValue<string>("CONTACTUNITTYPE").Equals("BD_Supplier", StringComparison.OrdinalIgnoreCase))
            {
                contactUnitId = dataEntity.GetValue<int>("CONTACTUNIT_Id");
                // Returning here also skips the payee-unit handling below, so a supplier contact
                // type with no contact id leaves RECTUNIT untouched.
                if (contactUnitId <= 0)
                {
                    //无需设置往来单位
                    return;
                }
                // When no supplier matches, the contact unit is cleared rather than left with the
                // source id.
                baseData = GetSupplier(dataEntity, contactUnitId);
                if (baseData != null && baseData.Length > 0)
                {
                    dataEntity["CONTACTUNIT_Id"] = baseData[0]["Id"];
                    dataEntity["CONTACTUNIT"] = baseData[0];
                }
                else
                {
                    dataEntity["CONTACTUNIT_Id"] = 0;
                    dataEntity["CONTACTUNIT"] = null;
                }
            }
            if (dataEntity.GetValue<string>("RECTUNITTYPE").Equals("BD_Supplier", StringComparison.OrdinalIgnoreCase))
            {
                rectUnitId = dataEntity.GetValue<int>("RECTUNIT_Id");
                if (rectUnitId <= 0)
                {
                    //无需设置付款单位
                    return;
                }
                // When the payee id equals the contact id, the supplier records from the contact
                // lookup are reused and no second query is made. If the contact type was not a
                // supplier, contactUnitId is 0 and baseData is null, so a positive payee id is
                // always queried.
                if (rectUnitId != contactUnitId)
                {
                    baseData = GetSupplier(dataEntity, rectUnitId);
                }
                if (baseData != null && baseData.Length > 0)
                {
                    dataEntity["RECTUNIT_Id"] = baseData[0]["Id"];
                    dataEntity["RECTUNIT"] = baseData[0];
                }
                else
                {
                    dataEntity["RECTUNIT_Id"] = 0;
                    dataEntity["RECTUNIT"] = null;
                }
                return;
            }
        }

        private DynamicObject[] GetSupplier(DynamicObject dataEntity, int orgId)
        {
            // The supplier form metadata is loaded so that BusinessDataServiceHelper.Load can
            // return full supplier data objects.
            var fm = MetaDataServiceHelper.Load(this.Context, "BD_Supplier", true) as FormMetadata;
            var filter = new OQLFilter();
            // The filter requires both that the supplier's corresponding organization equals the
            // given id and that its use organization equals the bill's pay organization.
            filter.Add(new OQLFilterHeadEntityItem()
            {
                EntityKey = "FBillHead",
                //筛选财务组织=传入orgId 使用组织等于付款单的付款组织
                FilterString = string.Format("FCORRESPONDORGID={0} and FUseOrgId={1}", orgId, Convert.ToInt32(dataEntity["FPAYORGID_Id"]))
            });
            // Every matching supplier is returned. Callers use only the first element when several
            // match, and treat an empty result as no match.
            return BusinessDataServiceHelper.Load(this.Context, fm.BusinessInfo, null, filter);
        }

        /// <summary>
        /// 业务信息对象
        /// </summary>
        BusinessInfo binfo;
    }
}
