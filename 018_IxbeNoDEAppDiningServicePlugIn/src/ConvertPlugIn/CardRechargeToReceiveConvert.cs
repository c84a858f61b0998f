/*
 * Converts card recharge bills into receipt bills. After links are created, it clears each target
 * bill's receipt rows and rebuilds them from the source rows. It creates either one row per source
 * row or one row per source settlement type, depending on a flag read for the bill's payment org.
 * Each row gets a posting flag and date, a settlement type, a purpose and amounts. The header
 * totals are then set in foreign, base and settlement currency. GetPurPose runs once before the
 * loop, so every bill shares the same Fpurpose result.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core;
using IxbeNo.FIN.CN.App.Core;
using IxbeNo.FIN.CN.App.ServicePlugIn;
using IxbeNo.FIN.CN.App.ServicePlugIn.BillConvertPlugIn;
using IxbeNo.FIN.Core;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.Dining.ServicePlugIn.ConvertPlugIn
{
    [Description("卡充值单-收款单单据转换插件")]
    public class CardRechargeToReceiveConvert : AbstractCNCommonConvert
    {
        /// <summary>
        /// Key of the receipt rows this plug-in rebuilds. It is also matched case-insensitively
        /// against EntryName to find the entity for new rows.
        /// </summary>
        protected const string RECEIVEBILLENTRY = "RECEIVEBILLENTRY";

        /// <summary>
        /// Key of the source rows whose REALRECAMOUNT values feed the receipt rows.
        /// </summary>
        protected const string RECEIVEBILLSRCENTRY = "RECEIVEBILLSRCENTRY";

        /// <summary>
        /// Holds the purpose IDs returned by the last GetPurPose query. It stays null until that
        /// runs.
        /// </summary>
        private DynamicObjectCollection purpose = null;

        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            ExtendedDataEntity[] bills = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            DynamicFormModelProxy modelProxy = GetModelProxy(e);
            // GetPurPose reads Fpurpose, so this call comes before it.
            GetBillTypeFpurosId(bills);
            //查询用途
            GetPurPose();
            foreach (ExtendedDataEntity extendedDataEntity in bills)
            {
                // Points the proxy at the current bill, so that CreateNewEntryRow and the header
                // writes below apply to this bill.
                modelProxy.DataObject = extendedDataEntity.DataEntity;
                
                GetMainBookAndExchange(extendedDataEntity);
                GetSettleExchange(extendedDataEntity);
                IsGroupSrcEntry = GetGroupFlagBySysParam(e.Context,Convert.ToInt64(extendedDataEntity.DataEntity["FPAYORGID_ID"]));
                DynamicObjectCollection entryCollection = extendedDataEntity.DataEntity[RECEIVEBILLENTRY] as DynamicObjectCollection;
                // Existing rows are cleared so the rebuilt rows start at index 0. The index i in
                // both row builders relies on this to address the row it has just created.
                if (entryCollection != null&&entryCollection.Count>0)
                {
                    entryCollection.Clear();
                }

                var srcEntryCollection = extendedDataEntity.DataEntity[RECEIVEBILLSRCENTRY] as DynamicObjectCollection;
                // For example, source rows of 50 and -50 sum to 0, so the exception aborts the
                // whole conversion. Rows of 30 and 20 sum to 50 and go on.
                decimal sumRealAmount = srcEntryCollection.Sum(c => c.GetValue<decimal>("REALRECAMOUNT"));
                //卡充值单的金额合计不大于0时，不生成收款单
                if (sumRealAmount <= 0)
                {
                    throw new KDException("", ResManager.LoadKDString("非常抱歉，不满足条件：可下推的金额合计需要大于0。。", "003257000004015", SubSystemType.SCM));
                }

                if (IsGroupSrcEntry)
                {
                    SetEntryByGroupSrcEntry(e, modelProxy, srcEntryCollection, entryCollection);
                }
                else
                {
                    SetEntryWithoutGroup(e, modelProxy, srcEntryCollection, entryCollection);
                }
                // The total is recomputed from the new rows. In both branches it equals the source
                // sum, but taking it from the rows keeps the header matching them.
                sumRealAmount = entryCollection.Sum(c => c.GetValue<decimal>("RECTOTALAMOUNTFOR"));
                modelProxy.DataObject["MAINBOOKCURID_Id"] = MainbookCurrency;
                if (MainbookCurrency > 0L)
                {
                    modelProxy.DataObject["MAINBOOKCURID"] = CNServiceCommonFun.GetDynamicObject(Context, "BD_Currency", MainbookCurrency);
                }
                modelProxy.DataObject["EXCHANGERATE"] = ExchangeRate;
                modelProxy.DataObject["SETTLERATE"] = settleExchangeRate;
                // With a sum of 50, ExchangeRate 6.5 and settlement rate 1, RECEIVEAMOUNT is 50,
                // REALRECAMOUNT is 325, and both foreign-currency fields are 50.
                modelProxy.DataObject["RECEIVEAMOUNT"] = sumRealAmount * settleExchangeRate;
                modelProxy.DataObject["REALRECAMOUNT"] = sumRealAmount * ExchangeRate;
                modelProxy.DataObject["RECEIVEAMOUNTFOR"] = sumRealAmount;
                modelProxy.DataObject["REALRECAMOUNTFOR"] = sumRealAmount;
                // The flag is true when the pay org and settle org IDs match as strings.
                modelProxy.DataObject["FIsSameOrg"] = (modelProxy.DataObject["FPAYORGID_Id"]).ToString() == (modelProxy.DataObject["SETTLEORGID_Id"]).ToString();
            }
        }

        /// <summary>
        /// 查询用途
        /// </summary>
        private void GetPurPose()
        {
            // The query selects purposes that are in document status C and forbid status A and
            // that match three fixed codes for receipt/pay type, business type and finance flag.
            var queryBuilder = new QueryBuilderParemeter()
            {
                FormId = "CN_RECPAYPURPOSE",
                SelectItems = SelectorItemInfo.CreateItems("FID"),
                FilterClauseWihtKey = string.Format(" FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND FRECPAYTYPE='{0}' AND FBUSINESSTYPE='{1}' AND FFINMANEGEMENT='{2}'", 0, 3, 1)
            };
            purpose = QueryServiceHelper.GetDynamicObjectCollection(Context, queryBuilder);
            if (purpose != null && purpose.Count > 0)
            {
                // Fpurpose is kept only if its id is among the query results, and it is then
                // reloaded as a full record. Otherwise it is cleared, and the row builders write
                // no purpose.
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
        /// 按结算方式不合并
        /// </summary>
        /// <param name="e"></param>
        /// <param name="modelProxy"></param>
        /// <param name="srcEntryCollection"></param>
        /// <param name="entryCollection"></param>
        private void SetEntryWithoutGroup(CreateLinkEventArgs e, DynamicFormModelProxy modelProxy, DynamicObjectCollection srcEntryCollection, DynamicObjectCollection entryCollection)
        {
            // Creates one receipt row per source row, in source order. i is the new row's index.
            int i = 0;
            foreach (DynamicObject srcEntry in srcEntryCollection)
            {
                Entity entrys = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals(RECEIVEBILLENTRY, StringComparison.OrdinalIgnoreCase));
                modelProxy.CreateNewEntryRow(entrys, i);
                // The posting flag comes from the pay org's system parameter and is looked up
                // again for each row. The posting date is the bill date.
                entryCollection[i]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                entryCollection[i]["FPOSTDATE"] = modelProxy.DataObject["Date"];
                decimal realRecAmount = srcEntry.GetValue<decimal>("REALRECAMOUNT");
                // The settlement type is copied only when the source ID is positive. Otherwise the
                // row keeps the value it was created with.
                if (Convert.ToInt64(srcEntry["SRCSETTLETYPEID_ID"]) > 0L)
                {
                    entryCollection[i]["SETTLETYPEID_ID"] = srcEntry["SRCSETTLETYPEID_ID"];
                    entryCollection[i]["SETTLETYPEID"] = srcEntry["SRCSETTLETYPEID"];
                }
                if (Fpurpose != null)
                {
                    entryCollection[i]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[i]["PURPOSEID"] = Fpurpose;

                }
                // All four foreign-currency amounts of the row equal the source row's
                // REALRECAMOUNT.
                entryCollection[i]["RECTOTALAMOUNTFOR"] = realRecAmount;
                entryCollection[i]["SETTLERECAMOUNTFOR"] = realRecAmount;
                entryCollection[i]["REALRECAMOUNTFOR"] = realRecAmount;
                entryCollection[i]["RECAMOUNTFOR_E"] = realRecAmount;
                i++;
            }
        }

        /// <summary>
        /// 按结算方式合并
        /// </summary>
        /// <param name="e"></param>
        /// <param name="modelProxy"></param>
        /// <param name="srcEntryCollection"></param>
        /// <param name="entryCollection"></param>
        private void SetEntryByGroupSrcEntry(CreateLinkEventArgs e, DynamicFormModelProxy modelProxy, DynamicObjectCollection srcEntryCollection, DynamicObjectCollection entryCollection)
        {
            // Groups source rows by settlement type ID. For example, rows (type 5, 30), (type 5,
            // 20) and (type 0, 10) give two receipt rows: 50 with type 5, and 10 with no
            // settlement type copied.
            var groupDict = srcEntryCollection.GroupBy(x => Convert.ToInt64(x["SRCSETTLETYPEID_Id"])).ToDictionary(x => x.Key, x => x.ToList());
            int i = 0;
            foreach (var item in groupDict)
            {
                Entity entrys = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals(RECEIVEBILLENTRY, StringComparison.OrdinalIgnoreCase));
                modelProxy.CreateNewEntryRow(entrys, i);
                entryCollection[i]["FISPOST"] = CNServiceCommonFun.GetSysParaIsPostByOrg(Context, Convert.ToInt64(modelProxy.DataObject["FPAYORGID_ID"]));
                entryCollection[i]["FPOSTDATE"] = modelProxy.DataObject["Date"];
                decimal realRecAmount = item.Value.Sum(x => Convert.ToDecimal(x["REALRECAMOUNT"]));
                // All rows in a group share the settlement type ID, so the first row supplies it.
                if (Convert.ToInt64(item.Value[0]["SRCSETTLETYPEID_ID"]) > 0L)
                {
                    entryCollection[i]["SETTLETYPEID_ID"] = item.Value[0]["SRCSETTLETYPEID_ID"];
                    entryCollection[i]["SETTLETYPEID"] = item.Value[0]["SRCSETTLETYPEID"];
                }
                if (Fpurpose != null)
                {
                    entryCollection[i]["PURPOSEID_Id"] = Fpurpose["ID"];
                    entryCollection[i]["PURPOSEID"] = Fpurpose;

                }
                entryCollection[i]["RECTOTALAMOUNTFOR"] = realRecAmount;
                entryCollection[i]["SETTLERECAMOUNTFOR"] = realRecAmount;
                entryCollection[i]["REALRECAMOUNTFOR"] = realRecAmount;
                entryCollection[i]["RECAMOUNTFOR_E"] = realRecAmount;
                i++;
            }
        }
    }
}
