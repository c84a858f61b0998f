/*
 * Fills in the receipt refund bills built from refund applications during bill conversion. After
 * the platform links the target bills, OnAfterCreateLink checks the payment purpose once for the
 * whole batch. For each target bill, it maps customer-type contact and payer units to the customer
 * record tied to them in the paying org. It then clears the default entry rows and rebuilds them
 * from the source entries: one row per source row, or one row per settlement type when the pay
 * org's intra-group setting is on. Header totals and rates are then written from the rebuilt rows,
 * and a bill whose source entries total zero or less aborts the conversion.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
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
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.ConvertPlugIn
{
    /// <summary>
    /// 转换服务插件
    /// </summary>
    [Description("退款申请单-收款退款单单据转换插件")]
    public class RefundApplyToARRefundBill : AbstractCNCommonConvert
    {
        #region 变量定义
        /// <summary>
        /// 收款退款单分录标识
        /// </summary>
        protected const string REFUNDBILLENTRY = "REFUNDBILLENTRY";

        /// <summary>
        /// 退款申请单分录标识
        /// </summary>
        protected const string REFUNDBILLSRCENTRY = "REFUNDBILLSRCENTRY";

        /// <summary>
        /// 回款理由
        /// </summary>
        private DynamicObjectCollection purpose;

        /// <summary>
        /// 款申请单
        /// </summary>
        private BusinessInfo binfo;
        #endregion

        #region 事件处理
        /// <summary>
        /// 获取回款理由
        /// </summary>
        private void GetPurPose()
        {
            // Reads only the IDs of CN_RECPAYPURPOSE records that are audited, enabled and match
            // fixed type codes; these are the purposes the current Fpurpose may keep.
            QueryBuilderParemeter qbpMain = new QueryBuilderParemeter
            {
                FormId = "CN_RECPAYPURPOSE",
                SelectItems = SelectorItemInfo.CreateItems("FID"),

                // 单据状态为已审核，禁用状态为启用
                FilterClauseWihtKey = " FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND FRECPAYTYPE='0' AND FBUSINESSTYPE='3' AND FFINMANEGEMENT='1'"
            };
            this.purpose = QueryServiceHelper.GetDynamicObjectCollection(this.Context, qbpMain);
            if (this.purpose != null && this.purpose.Count > 0)
            {
                // Fpurpose is kept only if its id is among the allowed IDs, and then its full
                // record is reloaded; an id not in the list, or an empty query result, clears it.
                // Example: allowed IDs 10 and 12 with current id 12 reloads record 12, while
                // current id 11 becomes null. A null Fpurpose stays null.
                if (Fpurpose == null || this.purpose.Select(o => Convert.ToInt64(o["FID"])).ToList().Contains(Convert.ToInt64(Fpurpose["id"])))
                {
                    // 当前回款理由有权限时重新加载
                    this.Fpurpose = Fpurpose == null ? null : CNCommonFunction.GetDynamicObjectByID(this.Context, "CN_RECPAYPURPOSE", Convert.ToInt64(this.Fpurpose["id"]));
                }
                else
                {
                    // 当前回款理由无权限，回款理由为空
                    this.Fpurpose = null;
                }
            }
            else
            {
                // 如果没有有权限的回款理由，回款理由为空
                this.Fpurpose = null;
            }
        }

        /// <summary>
        /// 生成下游单据完毕后，进行参数设置，建立与业务对象的相关性等。
        /// </summary>
        /// <param name="e">事件参数</param>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            this.binfo = e.TargetBusinessInfo;
            base.OnAfterCreateLink(e);
            // Each head entity here is one target bill.
            var entities = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            DynamicFormModelProxy modelProxy = this.GetModelProxy(e);

            // 获取回款理由
            this.GetBillTypeFpurosId(entities);
            // This runs once per conversion, after the preceding call, so every bill in the batch
            // shares the same checked Fpurpose.
            this.GetPurPose();
            // The model proxy's DataObject is pointed at each bill in turn, so CreateNewEntryRow
            // and the header writes below act on the current bill.
            foreach (var item in entities)
            {
                ((AbstractDynamicFormModel)modelProxy).DataObject = item.DataEntity;

                // 取收款单和收款组织的本位币信息
                base.GetMainBookAndExchange(item);
                base.GetSettleExchange(item);
                // Contact and payer units are remapped before any entry rows are built.
                this.SetContactUnitAndPayUnit(((AbstractDynamicFormModel)modelProxy).DataObject, e);

                // 获取组织是否开启组间交易
                this.IsGroupSrcEntry = this.GetGroupFlagBySysParam(e.Context, Convert.ToInt64(item.DataEntity["FPAYORGID_ID"]));

                // 原币转换成本位币
                var billEntry = item.DataEntity[REFUNDBILLENTRY] as DynamicObjectCollection;
                if (billEntry != null && billEntry.Count > 0)
                {
                    // Rows created by the default field mapping are removed, so the rebuilt rows
                    // start at index 0 and are the only rows left.
                    billEntry.Clear(); // 清除默认的分录行
                }

                var srcEntryCollection = item.DataEntity[REFUNDBILLSRCENTRY] as DynamicObjectCollection;
                // Sums REALREFUNDAMOUNT over the source entries; a total of zero or below throws
                // KDException, which stops the whole conversion and not just this bill.
                var famount = srcEntryCollection.Sum(c => c.GetValue<decimal>("REALREFUNDAMOUNT"));
                if (famount <= 0)
                {
                    throw new KDException(string.Empty, ResManager.LoadKDString("非常抱歉，不满足条件：可下推的金额合计需要小于0。。", "003257000004021", SubSystemType.FIN, new object[0]));
                }

                #region  组间成对生成还是不成对生成

                // IsGroupSrcEntry is re-read for each bill from the pay org's system parameter, so
                // bills in one batch can take different branches.
                if (this.IsGroupSrcEntry)
                {
                    // 按分录组织财务组织
                    this.SetEntryByGroupSrcEntry(e, modelProxy, srcEntryCollection, billEntry);
                }
                else
                {
                    // 按单据组织财务组织
                    this.SetEntryWithoutGroup(e, modelProxy, srcEntryCollection, billEntry);
                }
                #endregion

                // Header amounts come from the rebuilt target rows, whose total equals the source
                // REALREFUNDAMOUNT sum in both branches. The local-currency refund amount is this
                // total times ExchangeRate, rounded with RoundTypeFor to famountDigits; for
                // example, 150 at rate 6.5 gives 975. FISSAMEORG is true when the pay org and
                // settle org ids match as strings.
                famount = billEntry.Sum(c => c.GetValue<decimal>("REFUNDAMOUNTFOR"));
                ((AbstractDynamicFormModel)modelProxy).DataObject["MAINBOOKCURRID_Id"] = this.MainbookCurrency;
                // The currency record is loaded only for a positive id; otherwise only the id
                // field is written.
                if (this.MainbookCurrency > 0)
                {
                    ((AbstractDynamicFormModel)modelProxy).DataObject["MAINBOOKCURRID"] = CNServiceCommonFun.GetDynamicObject(this.Context, "BD_Currency", this.MainbookCurrency);
                }

                // 汇率
                ((AbstractDynamicFormModel)modelProxy).DataObject["EXCHANGERATE"] = this.ExchangeRate;

                // 收款汇率
                ((AbstractDynamicFormModel)modelProxy).DataObject["SETTLERATE"] = this.settleExchangeRate;
                ((AbstractDynamicFormModel)modelProxy).DataObject["REFUNDTOTALAMOUNTFOR"] = famount; // 结算原币金额
                ((AbstractDynamicFormModel)modelProxy).DataObject["REALREFUNDAMOUNTFOR"] = famount; // 原币金额
                ((AbstractDynamicFormModel)modelProxy).DataObject["REFUNDAMOUNTFOR_H"] = famount; // 退款原币金额
                ((AbstractDynamicFormModel)modelProxy).DataObject["REFUNDAMOUNT_H"] = FieldFormatterUtil.MathRound(famount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits); // 退款本位币金额
                ((AbstractDynamicFormModel)modelProxy).DataObject["FISSAMEORG"] = ((AbstractDynamicFormModel)modelProxy).DataObject["FPAYORGID_Id"].ToString() == ((AbstractDynamicFormModel)modelProxy).DataObject["SETTLEORGID_Id"].ToString();
            }
        }

        /// <summary>
        /// 按是否组间成对形式完成分录行的赋值：整单生成一张对方单据的时候用；非组间交易的时候也用这里
        /// 生成下游单据完毕后，进行参数设置，建立与业务对象的相关性等。
        /// </summary>
        /// <param name="e">事件参数</param>
        /// <param name="modelProxy">对象代理</param>
        /// <param name="srcEntryCollection">源单数据</param>
        /// <param name="entryCollection">目标单数据</param>
        private void SetEntryWithoutGroup(CreateLinkEventArgs e, DynamicFormModelProxy modelProxy, DynamicObjectCollection srcEntryCollection, DynamicObjectCollection entryCollection)
        {
            // index gives both the position of each new row and the entryCollection slot written
            // below, so the row CreateNewEntryRow adds must land at that index in entryCollection.
            int index = 0;
            foreach (DynamicObject srcEntry in srcEntryCollection)
            {
                // The target entry entity is found by name, ignoring case, once per source row.
                Entity entity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals(REFUNDBILLENTRY, StringComparison.OrdinalIgnoreCase));

                ((AbstractDynamicFormModel)modelProxy).CreateNewEntryRow(entity, index);

                // 是否过账
                entryCollection[index]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(this.Context, Convert.ToInt64(((AbstractDynamicFormModel)modelProxy).DataObject["FPAYORGID_ID"]));

                // 过账日期
                entryCollection[index]["FPOSTDATE"] = ((AbstractDynamicFormModel)modelProxy).DataObject["Date"];

                // 结算金额
                var frefundAmountFor = srcEntry.GetValue<decimal>("REALREFUNDAMOUNT");

                // 结算方式
                if (Convert.ToInt64(srcEntry["SRCSETTLETYPEID_Id"]) > 0)
                {
                    // The settlement type is copied only when the source row has a positive ID;
                    // otherwise the new row keeps its default.
                    entryCollection[index]["SETTLETYPEID_ID"] = srcEntry["SRCSETTLETYPEID_ID"];
                    entryCollection[index]["SETTLETYPEID"] = srcEntry["SRCSETTLETYPEID"];
                }

                // Every row gets the purpose when one survived GetPurPose.
                if (this.Fpurpose != null)
                {
                    entryCollection[index]["PURPOSEID_Id"] = this.Fpurpose["ID"];
                    entryCollection[index]["PURPOSEID"] = this.Fpurpose;
                }

                // The same source amount goes into all three amount fields, and RecType is fixed
                // to "0".
                entryCollection[index]["REFUNDAMOUNTFOR"] = frefundAmountFor; // 原币金额
                entryCollection[index]["REALREFUNDAMOUNTFOR"] = frefundAmountFor; // 原币金额
                entryCollection[index]["REFUNDAMOUNTFOR_E"] = frefundAmountFor; // 原币金额
                entryCollection[index]["RecType"] = "0";
                index++;
            }
        }

        /// <summary>
        /// 按是否组间成对形式完成分录行的赋值：按分录组织生成对方单据的时候用；
        /// 生成下游单据完毕后，进行参数设置，建立与业务对象的相关性等。
        /// </summary>
        /// <param name="e">事件参数</param>
        /// <param name="modelProxy">对象代理</param>
        /// <param name="srcEntryCollection">源单数据</param>
        /// <param name="entryCollection">目标单数据</param>
        private void SetEntryByGroupSrcEntry(CreateLinkEventArgs e, DynamicFormModelProxy modelProxy, DynamicObjectCollection srcEntryCollection, DynamicObjectCollection entryCollection)
        {
            // Source rows are grouped by settlement type id, and each distinct type becomes one
            // target row with the summed amount. Example: rows (type 5, 100), (type 5, 50) and
            // (type 7, 30) give two rows, 150 and 30. Rows with id 0 form one group whose row gets
            // no settlement type.
            Dictionary<long, List<DynamicObject>> LMap = srcEntryCollection.GroupBy(x => Convert.ToInt64(x["SRCSETTLETYPEID_Id"])).ToDictionary(x => x.Key, x => x.ToList()); // 按分录的结算方式ID分组
            int index = 0;

            // 循环处理分录
            foreach (var srcEntrys in LMap)
            {
                Entity entity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals(REFUNDBILLENTRY, StringComparison.OrdinalIgnoreCase));
                ((AbstractDynamicFormModel)modelProxy).CreateNewEntryRow(entity, index);

                // 是否过账
                entryCollection[index]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(this.Context, Convert.ToInt64(((AbstractDynamicFormModel)modelProxy).DataObject["FPAYORGID_ID"]));

                // 过账日期
                entryCollection[index]["FPOSTDATE"] = ((AbstractDynamicFormModel)modelProxy).DataObject["Date"];

                // 结算金额
                var frefundAmountFor = srcEntrys.Value.Sum(x => Convert.ToDecimal(x["REALREFUNDAMOUNT"]));

                // All rows in a group share the id, so the group's first row stands for all of
                // them.
                if (Convert.ToInt64(srcEntrys.Value[0]["SRCSETTLETYPEID_ID"]) > 0)
                {
                    entryCollection[index]["SETTLETYPEID_ID"] = srcEntrys.Value[0]["SRCSETTLETYPEID_ID"];
                    entryCollection[index]["SETTLETYPEID"] = srcEntrys.Value[0]["SRCSETTLETYPEID"];
                }

                if (this.Fpurpose != null)
                {
                    entryCollection[index]["PURPOSEID_Id"] = this.Fpurpose["ID"];
                    entryCollection[index]["PURPOSEID"] = this.Fpurpose;
                }

                entryCollection[index]["REFUNDAMOUNTFOR"] = frefundAmountFor; // 原币金额
                entryCollection[index]["REALREFUNDAMOUNTFOR"] = frefundAmountFor; // 原币金额
                entryCollection[index]["REFUNDAMOUNTFOR_E"] = frefundAmountFor; // 原币金额
                entryCollection[index]["RecType"] = "0";
                index++;
            }
        }

        /// <summary>
        /// 设置应收对象和付款对象
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <param name="e"></param>
        private void SetContactUnitAndPayUnit(DynamicObject dataEntity, CreateLinkEventArgs e)
        {
            // dynamicObjects is shared by both sections, so the payer section can reuse the
            // contact lookup.
            DynamicObject[] dynamicObjects = null;
            var contactId = 0;
            var payId = 0;

            #region 应收对象
            // Only customer-typed units are remapped; units of other types are left as they are.
            if (dataEntity.GetValue<string>("CONTACTUNITTYPE").Equals("BD_Customer", StringComparison.OrdinalIgnoreCase))
            {
                contactId = dataEntity.GetValue<int>("CONTACTUNIT_Id");
                // A missing contact id returns at once, which also skips the payer section below.
                if (contactId <= 0)
                {
                    return;
                }

                // 获取商家顾客
                dynamicObjects = this.GetCustomer(dataEntity, contactId);

                // The first customer found replaces the contact; if none is found, the field is
                // cleared to 0 and null.
                if (dynamicObjects != null && dynamicObjects.Length > 0)
                {
                    dataEntity["CONTACTUNIT_Id"] = dynamicObjects[0]["Id"];
                    dataEntity["CONTACTUNIT"] = dynamicObjects[0];
                }
                else
                {
                    dataEntity["CONTACTUNIT_Id"] = 0;
                    dataEntity["CONTACTUNIT"] = null;
                }
            }
            #endregion

            #region 付款对象
            if (dataEntity.GetValue<string>("RECTUNITTYPE").Equals("BD_Customer", StringComparison.OrdinalIgnoreCase))
            {
                payId = dataEntity.GetValue<int>("RECTUNIT_Id");
                if (payId <= 0)
                {
                    // The same early return applies when the payer id is missing.
                    return;
                }

                // 若付款对象和应收对象相同，则获取的商家顾客可以用
                if (payId != contactId)
                {
                    // 获取商家顾客
                    dynamicObjects = this.GetCustomer(dataEntity, payId);
                }

                // At this point dynamicObjects holds a fresh lookup for payId, or the contact
                // section's result when payId equals contactId. When the contact type was not a
                // customer, contactId is 0, so a positive payId always triggers a fresh lookup.
                if (dynamicObjects != null && dynamicObjects.Length > 0)
                {
                    dataEntity["RECTUNIT_Id"] = dynamicObjects[0]["Id"];
                    dataEntity["RECTUNIT"] = dynamicObjects[0];
                }
                else
                {
                    dataEntity["RECTUNIT_Id"] = 0;
                    dataEntity["RECTUNIT"] = null;
                }
            }
            #endregion
        }

        /// <summary>
        /// 获取商家顾客
        /// </summary>
        private DynamicObject[] GetCustomer(DynamicObject dataEntity, int orgId)
        {
            // The BD_Customer metadata is loaded again on every call.
            FormMetadata customer = MetaDataServiceHelper.Load(this.Context, "BD_Customer", true) as FormMetadata;
            OQLFilter filter = new OQLFilter();
            // Matches customers whose FCORRESPONDORGID equals the passed id and whose use org is
            // the bill's pay org; both values are formatted straight into the filter text.
            filter.Add(new OQLFilterHeadEntityItem
            {
                EntityKey = "FBillHead",
                FilterString = $"FCORRESPONDORGID={orgId} and FUseOrgId={Convert.ToInt32(dataEntity["FPAYORGID_Id"])}"
            });
            // Returns every match, and callers use only the first.
            var dynamicObjects = BusinessDataServiceHelper.Load(this.Context, customer.BusinessInfo, null, filter);
            return dynamicObjects;
        }
        #endregion

        #region protected
        /// <summary>
        /// 结算方式映射：FSETTLETYPE,MATCHRULE
        /// </summary>
        protected Dictionary<string, DynamicObject> settleTypeMap = new Dictionary<string, DynamicObject>();
        #endregion
    }
}
