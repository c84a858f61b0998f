/*
 * Builds the receipt-bill entry rows and header amounts when store goods-request bills are pushed
 * down into receipt bills. After links are created, OnAfterCreateLink validates the default
 * purpose once for the whole batch. For each target head it then calls the inherited rate helpers,
 * remaps customer contact and payer units, and rebuilds the entry rows from the source-entry rows.
 * A system parameter, read per paying organization, decides whether to build one row per source
 * row or one row per source settlement type. The header totals are then derived from the new rows,
 * using inherited currency, rate and rounding values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Contracts;
using IxbeNo.FIN.Core;
using IxbeNo.FIN.CN.App.ServicePlugIn;
using IxbeNo.FIN.CN.App.ServicePlugIn.BillConvertPlugIn;
using System.ComponentModel;
using IxbeNo.FIN.CN.App.Core;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.ConvertPlugIn
{
    /// <summary>
    /// 门店要货申请单-收款单单据转换插件
    /// </summary>
    [Description("门店要货申请单-收款单单据转换插件"), Kingdee.BOS.Util.HotUpdate]
    public class ApplyGoolsToReceiveBillConvert : AbstractCNCommonConvert
    {
        /// <summary>
        /// Entity keys on the target bill: the receipt entry rows built here, and the source-entry
        /// rows whose REALRECAMOUNT and settlement type feed them.
        /// </summary>
        protected const string RECEIVEBILLENTRY = "RECEIVEBILLENTRY";
        protected const string RECEIVEBILLSRCENTRY = "RECEIVEBILLSRCENTRY";

        protected Dictionary<string, DynamicObject> settleTypeMap = new Dictionary<string, DynamicObject>();

        /// <summary>
        /// Rows returned by the purpose query in GetPurPose; only their FID values are read, to
        /// decide whether the inherited Fpurpose is kept.
        /// </summary>
        private DynamicObjectCollection purpose;

        public override void OnInitVariable(InitVariableEventArgs e)
        {
            base.OnInitVariable(e);
        }

        #region 转换后取数

        public override void OnQueryBuilderParemeter(QueryBuilderParemeterEventArgs e)
        {
            base.OnQueryBuilderParemeter(e);
        }

        /// <summary>
        /// 当前执行的转换规则前取数
        /// </summary>
        public override void OnBeforeFieldMapping(BeforeFieldMappingEventArgs e)
        {
            base.OnBeforeFieldMapping(e);
        }

        /// <summary>
        ///当前执行的转换规则后取数
        /// </summary>
        public override void OnFieldMapping(FieldMappingEventArgs e)
        {
            base.OnFieldMapping(e);
        }

        /// <summary>
        /// 构造收款单行数据
        /// </summary>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            // Only head entities are walked; each head reaches its entry and source-entry
            // collections through its DataEntity.
            var targetBills = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            // One proxy serves every bill; its DataObject is swapped per bill inside the loop, so
            // the row builders act on the current bill.
            DynamicFormModelProxy modelProxy = this.GetModelProxy(e);

            GetBillTypeFpurosId(targetBills);
            // Runs once before the loop, so every bill in the batch gets the same purpose (or
            // none).
            GetPurPose();

            foreach (ExtendedDataEntity item in targetBills)
            {
                modelProxy.DataObject = item.DataEntity;
                GetMainBookAndExchange(item);
                GetSettleExchange(item);
                SetContactUnitAndPayUnit(modelProxy.DataObject, e);

                // Re-read per bill from its paying organization, so bills in one batch can use
                // different row layouts.
                this.IsGroupSrcEntry = base.GetGroupFlagBySysParam(e.Context, Convert.ToInt64(item.DataEntity["FPAYORGID_ID"]));

                DynamicObjectCollection entryCollection = item.DataEntity[RECEIVEBILLENTRY] as DynamicObjectCollection;
                if (entryCollection  != null && entryCollection.Count > 0)
                {
                    // Rows left by field mapping are dropped so the row builders can create rows
                    // from index 0 and address them by that index.
                    entryCollection.Clear();
                }

                var srcEntryCollection = item.DataEntity[RECEIVEBILLSRCENTRY] as DynamicObjectCollection;
                // Example: source rows of 100, 50 and 30 give 180; a total of 0 or less aborts the
                // push.
                var totalAmount = srcEntryCollection.Sum(c => c.GetValue<decimal>("REALRECAMOUNT")); //源单的金额合计
                if (totalAmount <= 0m)
                {
                    // Throwing leaves the loop, so no later bill in this batch is processed here
                    // either.
                    throw new KDException("", ResManager.LoadKDString("非常抱歉，不满足条件：可下推的金额合计需要大于0。。", "003257000004015", SubSystemType.FIN));
                }
                if (this.IsGroupSrcEntry)
                {
                    this.SetEntryByGroupSrcEntry(e, modelProxy, srcEntryCollection, entryCollection);
                }
                else
                {
                    this.SetEntryWithoutGroup(e, modelProxy, srcEntryCollection, entryCollection);
                }
                // Recomputed from the new rows; both builders copy REALRECAMOUNT unchanged, so
                // with the example this is again 180.
                totalAmount = entryCollection.Sum(c => c.GetValue<decimal>("RECTOTALAMOUNTFOR")); //目标单行的金额合计

                modelProxy.DataObject["MAINBOOKCURID_Id"] = MainbookCurrency; //记账本位币
                if (MainbookCurrency > 0)
                {
                    // The full currency object is loaded only for a positive id; otherwise only
                    // the id field is written.
                    modelProxy.DataObject["MAINBOOKCURID"] = CNServiceCommonFun.GetDynamicObject(this.Context, "BD_Currency", MainbookCurrency);
                }
                modelProxy.DataObject["EXCHANGERATE"] = this.ExchangeRate;
                modelProxy.DataObject["SETTLERATE"] = this.settleExchangeRate;
                // Local amounts are the foreign total times a rate, rounded by the inherited
                // rounding type and digits, e.g. 180 × 6.5 = 1170; the three foreign-currency
                // fields below keep the unrounded total.
                modelProxy.DataObject["RECEIVEAMOUNT"] = FieldFormatterUtil.MathRound(totalAmount * this.settleExchangeRate, this.settleRoundTypeFor, this.settlefamountDigits);
                modelProxy.DataObject["REALRECAMOUNT"] = FieldFormatterUtil.MathRound(totalAmount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                modelProxy.DataObject["RECAMOUNT"] = FieldFormatterUtil.MathRound(totalAmount * this.ExchangeRate, this.RoundTypeFor, this.famountDigits);
                modelProxy.DataObject["RECEIVEAMOUNTFOR"] = totalAmount;
                modelProxy.DataObject["REALRECAMOUNTFOR"] = totalAmount;
                modelProxy.DataObject["RECAMOUNTFOR"] = totalAmount;
                // Compares the two organization ids as strings; true only when the paying and
                // settlement organizations match.
                modelProxy.DataObject["FIsSameOrg"] = modelProxy.DataObject["FPAYORGID_Id"].ToString() == modelProxy.DataObject["SETTLEORGID_Id"].ToString();
            }
        }

        /// <summary>
        /// Keeps the inherited Fpurpose only when its id is among the purposes matching the fixed
        /// filter (document status 'C', forbid status 'A', fixed type codes); otherwise clears it.
        /// A kept purpose is reloaded by id so rows receive the full object.
        /// </summary>
        private void GetPurPose()
        {
            //默认用途
            QueryBuilderParemeter query = new QueryBuilderParemeter()
            {
 
                FormId = "CN_RECPAYPURPOSE",
                SelectItems = SelectorItemInfo.CreateItems("FID"),
                FilterClauseWihtKey = string.Format(" FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND " +
                "FRECPAYTYPE='{0}' AND FBUSINESSTYPE='{1}' AND FFINMANEGEMENT='{2}'", 0, 3, 1),
            };
            purpose = QueryServiceHelper.GetDynamicObjectCollection(this.Context, query);
            if (purpose != null && purpose.Count > 0)
            {
                if (Fpurpose != null && purpose.Select(o => Convert.ToInt64(o["FID"])).ToList().Contains(Convert.ToInt64(Fpurpose["id"])))
                {
                    Fpurpose = Fpurpose == null ? null : CNCommonFunction.GetDynamicObjectByID(this.Context, "CN_RECPAYPURPOSE", Convert.ToInt64(Fpurpose["id"]));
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
        /// Creates one receipt row per source-entry row, in source order, copying that row's amount
        /// and settlement type.
        /// </summary>
        private void SetEntryWithoutGroup(CreateLinkEventArgs e, DynamicFormModelProxy modelProxy,
            DynamicObjectCollection srcEntryCollection, DynamicObjectCollection entryCollection)
        {
            int i = 0;
            foreach (DynamicObject srcEntryRow in srcEntryCollection)
            {
                // Looked up on every pass, but the result does not depend on the row.
                var entity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c=>c.EntryName.Equals(RECEIVEBILLENTRY, StringComparison.OrdinalIgnoreCase));
                modelProxy.CreateNewEntryRow(entity, i);
                // The posting flag comes from a per-organization system parameter, so all rows of
                // one bill receive the same value.
                entryCollection[i]["FISPOST"] = IxbeNo.FIN.CN.App.ServicePlugIn.CNServiceCommonFun.GetSysParaIsPostByOrg(this.Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                entryCollection[i]["FPOSTDATE"] = modelProxy.DataObject["Date"];//业务日期
                var recAmount = srcEntryRow.GetValue<decimal>("REALRECAMOUNT"); //源单行的收款金额
                // The settlement type is copied only when the source row has one; otherwise the
                // new row keeps its default.
                if (Convert.ToInt64(srcEntryRow["SRCSETTLETYPEID_ID"]) > 0)
                {
                    entryCollection[i]["SETTLETYPEID_ID"] = srcEntryRow["SRCSETTLETYPEID_ID"];
                    entryCollection[i]["SETTLETYPEID"] = srcEntryRow["SRCSETTLETYPEID"];
                }
                //  用途
                if (Fpurpose != null)
                {
                    entryCollection[i]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[i]["PURPOSEID"] = Fpurpose;
                }

                // All four amount fields take the same source amount; the header later sums
                // RECTOTALAMOUNTFOR.
                entryCollection[i]["RECTOTALAMOUNTFOR"] = recAmount;
                entryCollection[i]["SETTLERECAMOUNTFOR"] = recAmount;
                entryCollection[i]["REALRECAMOUNTFOR"] = recAmount;
                entryCollection[i]["RECAMOUNTFOR_E"] = recAmount;
                i++;
            }
        }

        /// <summary>
        /// Creates one receipt row per distinct source settlement type, with the summed amount of
        /// that type's source rows.
        /// </summary>
        private void SetEntryByGroupSrcEntry(CreateLinkEventArgs e, DynamicFormModelProxy modelProxy,
            DynamicObjectCollection srcEntryCollection, DynamicObjectCollection entryCollection)
        {
            // Example: rows (type 5, 100), (type 5, 50), (type 7, 30) give two groups, 5 → 150 and
            // 7 → 30, hence two receipt rows.
            Dictionary<long, List<DynamicObject>> groupData = srcEntryCollection.GroupBy(x => Convert.ToInt64(x["SRCSETTLETYPEID_Id"]))
                                                              .ToDictionary(x => x.Key, x => x.ToList());

            int i = 0;
            foreach (var item in groupData)
            {
                var entity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals(RECEIVEBILLENTRY, StringComparison.OrdinalIgnoreCase));
                modelProxy.CreateNewEntryRow(entity, i);
                entryCollection[i]["FISPOST"] = IxbeNo.FIN.CN.App.ServicePlugIn.CNServiceCommonFun.GetSysParaIsPostByOrg(this.Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                entryCollection[i]["FPOSTDATE"] = modelProxy.DataObject["Date"];//业务日期

                var recAmount = item.Value.Sum(x => Convert.ToDecimal(x["REALRECAMOUNT"])); //源单行的金额合计
                // All rows in a group share the key, so the first row stands for the group; a key
                // of 0 leaves the settlement type unset.
                if (Convert.ToInt64(item.Value[0]["SRCSETTLETYPEID_ID"]) > 0)
                {
                    entryCollection[i]["SETTLETYPEID_ID"] = item.Value[0]["SRCSETTLETYPEID_ID"];
                    entryCollection[i]["SETTLETYPEID"] = item.Value[0]["SRCSETTLETYPEID"];
                }
                // 用途 
                if (Fpurpose != null)
                {
                    entryCollection[i]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[i]["PURPOSEID"] = Fpurpose;
                }

                entryCollection[i]["RECTOTALAMOUNTFOR"] = recAmount;
                entryCollection[i]["SETTLERECAMOUNTFOR"] = recAmount;
                entryCollection[i]["REALRECAMOUNTFOR"] = recAmount;
                entryCollection[i]["RECAMOUNTFOR_E"] = recAmount;
                i++;
            }
        }

        /// <summary>
        /// For customer-typed contact and payer units, swaps the mapped id for the customer whose
        /// corresponding organization is that id and whose use organization is the bill's paying
        /// organization, or clears the unit when none matches.
        /// </summary>
        private void SetContactUnitAndPayUnit(DynamicObject dataEntity, CreateLinkEventArgs e)
        {
            DynamicObject[] customer = null;
            int contactUnitOrgId = 0;
            int payUnitOrgId = 0;

            if (dataEntity.GetValue<string>("CONTACTUNITTYPE").Equals("BD_Customer", StringComparison.OrdinalIgnoreCase))
            {
                contactUnitOrgId = dataEntity.GetValue<int>("CONTACTUNIT_Id");
                if (contactUnitOrgId <= 0)
                {
                    // Returning here also skips the payer-unit step below.
                    return;
                }

                customer = GetCustomer(dataEntity, contactUnitOrgId);
                if (customer != null && customer.Length > 0)
                {
                    // Only the first matching customer is used.
                    dataEntity["CONTACTUNIT_Id"] = customer[0]["Id"];
                    dataEntity["CONTACTUNIT"] = customer[0];
                }
                else
                {
                    dataEntity["CONTACTUNIT_Id"] = 0;
                    dataEntity["CONTACTUNIT"] = null;
                }
            }
            if (dataEntity.GetValue<string>("PAYUNITTYPE").Equals("BD_Customer", StringComparison.OrdinalIgnoreCase))
            {
                payUnitOrgId = dataEntity.GetValue<int>("PAYUNIT_Id");
                if (payUnitOrgId <= 0)
                {
                    return;
                }
                // When the payer id equals the contact id, the customer found for the contact is
                // reused instead of querying again.
                if (payUnitOrgId != contactUnitOrgId)
                {
                    customer = GetCustomer(dataEntity, payUnitOrgId);
                }
                if (customer != null && customer.Length > 0)
                {
                    dataEntity["PAYUNIT_Id"] = customer[0]["Id"];
                    dataEntity["PAYUNIT"] = customer[0];
                }
                else
                {
                    // No matching customer clears the payer unit rather than keeping the
                    // organization id.
                    dataEntity["PAYUNIT_Id"] = 0;
                    dataEntity["PAYUNIT"] = null;
                }
            }
        }

        private DynamicObject[] GetCustomer(DynamicObject dataEntity, int orgId)
        {
            // Loads the full customer business info so the returned objects can be assigned
            // directly to base-data fields.
            FormMetadata customerMeta = MetaDataServiceHelper.Load(this.Context, "BD_Customer", true) as FormMetadata;
            //取 代付单位上游时==收款人为供应商（对应）不可控组织
            var dyOgr = new OQLFilter();
            dyOgr.Add(new OQLFilterHeadEntityItem
            {
                EntityKey = "FBillHead",
                FilterString = string.Format("FCORRESPONDORGID={0} and FUseOrgId={1}", orgId, Convert.ToInt32(dataEntity["FPAYORGID_Id"]))
            });
            // Returns every customer matching both organization conditions; callers take only the
            // first.
            var customer = BusinessDataServiceHelper.Load(this.Context, customerMeta.BusinessInfo, null, dyOgr);
            return customer;
        }

        #endregion
    }
}
