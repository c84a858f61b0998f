/*
 * Finishes bills produced by converting coupon data into receipt bills. OnAfterCreateLink rebuilds
 * each target bill's RECEIVEBILLENTRY rows from its RECEIVEBILLSRCENTRY rows, one row per
 * settlement type carrying the summed REALRECAMOUNT, and sets the source rows' currency id.
 * AfterConvert then fills related organizations, the FPURPOSEID reference, currencies and exchange
 * rates through DEConvertServiceHelper. It calls SetBaseAmount last, which multiplies the foreign
 * amounts, including the entry totals written during link creation, by the EXCHANGERATE set just
 * before it.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Core;
using System;
using System.Linq;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App;
using System.ComponentModel;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.Coupon
{
    [Description("优惠券-收款单，单据转换插件")]
    public class CouponToRecBillConvert : AbstractDECommonConvert
    {
        /// <summary>
        /// FSETTLEORGID is the field key used for the metadata lookup; SETTLEORGID is the property
        /// read from each bill head.
        /// </summary>
        private string ConsignORgIdKey = "FSETTLEORGID";
        private string ConsignORgIdORM = "SETTLEORGID";

        private string AttorneyOrgIdKey = "FPAYORGID";
        /// <summary>
        /// Passed as the last argument to both SetCurrencyIdAndExchangeType calls.
        /// </summary>
        private string AttorneyOrgIdORM = "FPAYORGID";

        protected const string RECEIVEBILLENTRY = "RECEIVEBILLENTRY";
        protected const string RECEIVEBILLSRCENTRY = "RECEIVEBILLSRCENTRY";

        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            ExtendedDataEntity[] bills = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            DynamicFormModelProxy proxy = GetModelProxy(e);
            //清空源单信息，由于可能多个源单合并写入同1个收款退款单，和序时簿建立的行关系错误

            foreach (ExtendedDataEntity dataObj in bills)
            {
                // Pointing the proxy at the current bill makes CreateNewEntryRow add rows to that
                // bill.
                proxy.DataObject = dataObj.DataEntity;

                var entryObj = dataObj.DataEntity[RECEIVEBILLENTRY] as DynamicObjectCollection;
                if (entryObj != null && entryObj.Count > 0)
                {
                    entryObj.Clear();
                }

                var srcentryObj = dataObj.DataEntity[RECEIVEBILLSRCENTRY] as DynamicObjectCollection;
                // SrcEntryComparer, given the SRCSETTLETYPEID_Id key, selects the distinct source
                // rows that become entry rows.
                var result = srcentryObj.Distinct(new SrcEntryComparer("SRCSETTLETYPEID_Id"));
                int index = 0;
                foreach (var data in result)
                {
                    Entity entity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals(RECEIVEBILLENTRY, StringComparison.OrdinalIgnoreCase));
                    // The entry collection holds no rows at this point, so the new row lands at
                    // index and entryObj[index] addresses it.
                    proxy.CreateNewEntryRow(entity, index);
                    // Sums REALRECAMOUNT over all source rows sharing this settle type. For
                    // example, rows of type 5 with 100 and 50 plus one of type 7 with 30 yield two
                    // entry rows holding 150 and 30.
                    var sumAmountFor = srcentryObj.Where(d => d["SRCSETTLETYPEID_ID"].ToString() == data["SRCSETTLETYPEID_ID"].ToString()).Sum(d => Convert.ToDecimal(d["REALRECAMOUNT"]));
                    entryObj[index]["SETTLETYPEID_ID"] = data["SRCSETTLETYPEID_ID"];
                    entryObj[index]["SETTLETYPEID"] = data["SRCSETTLETYPEID"];
                    // The same sum goes into all four amount fields, so the new row's totals
                    // agree.
                    entryObj[index]["RECTOTALAMOUNTFOR"] = sumAmountFor;
                    entryObj[index]["SETTLERECAMOUNTFOR"] = sumAmountFor;
                    entryObj[index]["REALRECAMOUNTFOR"] = sumAmountFor;
                    entryObj[index]["RECAMOUNTFOR_E"] = sumAmountFor;
                    index++;
                }
                var srcEntryRows = dataObj.DataEntity[RECEIVEBILLSRCENTRY] as DynamicObjectCollection;
                foreach (DynamicObject obj in srcEntryRows)
                {
                    // Every source row gets currency id 1 after the entry rows are built.
                    obj["SRCCURRENCYID_Id"] = 1;
                }
            }
        }

        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            ExtendedDataEntity[] bills = e.Result.FindByEntityKey("FBillHead");
            OrgField consignOrgField = e.TargetBusinessInfo.GetField(ConsignORgIdKey) as OrgField;
            OrgField attorneyOrgField = e.TargetBusinessInfo.GetField("FPAYORGID") as OrgField;

            // Takes the distinct, non-empty settle org Ids from the bill heads; heads with no
            // settle org are skipped.
            var targetOrgIds = bills.Select(x => x[ConsignORgIdORM] as DynamicObject).Where(p => !p.IsNullOrEmpty()).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();
            DEConvertServiceHelper.SetRelationOrgByOrg(Context, bills, targetOrgIds, consignOrgField, attorneyOrgField, attorneyOrgField.OrgBizRel);

            //设置收支类型
            Field field = e.TargetBusinessInfo.GetField("FPURPOSEID");
            BaseDataField reFBaseDataField = field as BaseDataField;
            var viewServiceSR = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            // Loads, through the cache, the record keyed 89000 from the form that FPURPOSEID
            // refers to.
            DynamicObject[] psDynamics = viewServiceSR.LoadFromCache(base.Context, new object[] { 89000 }, reFBaseDataField.RefFormDynamicObjectType);//89000

            for (int i = 0; i < bills.Length; i++)
            {
                DynamicObject bill = bills[i].DataEntity;
                // If that record is missing, entries keep whatever FPURPOSEID they had.
                if (psDynamics.Length > 0)
                {
                    DynamicObjectCollection entryObjs = ((DynamicObjectCollection)(bill[RECEIVEBILLENTRY]));
                    foreach (DynamicObject entryObj in entryObjs)
                    {
                        // Both the id property and the object property are written so the
                        // reference and its id match.
                        reFBaseDataField.RefIDDynamicProperty.SetValue(entryObj, psDynamics[0]["Id"]);
                        field.DynamicProperty.SetValue(entryObj, psDynamics[0]);
                    }
                }
            }

            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(Context, bills, e.TargetBusinessInfo, "FMAINBOOKCURID", "CURRENCYID", "FEXCHANGETYPE", "EXCHANGERATE", AttorneyOrgIdORM);
            // Called once for CURRENCYID with EXCHANGERATE and once for SETTLECUR with SETTLERATE.
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(Context, bills, e.TargetBusinessInfo, "FMAINBOOKCURID", "SETTLECUR", "FEXCHANGETYPE", "SETTLERATE", AttorneyOrgIdORM);
            SetBaseAmount(bills);
        }

        private void SetBaseAmount(ExtendedDataEntity[] bills)
        {
            for (int i = 0; i < bills.Length; i++)
            {
                DynamicObject bill = bills[i].DataEntity;
                // Example: RECEIVEAMOUNTFOR 200 at EXCHANGERATE 6.5 gives 1300 for RECEIVEAMOUNT,
                // REALRECAMOUNT and RECAMOUNT; a zero rate gives zero.
                decimal amountfor = Convert.ToDecimal(bill["RECEIVEAMOUNTFOR"]);
                decimal exchangerate = Convert.ToDecimal(bill["EXCHANGERATE"]);
                decimal amount = amountfor * exchangerate;
                bill["RECEIVEAMOUNT"] = amount;
                bill["REALRECAMOUNT"] = amount;
                bill["RECAMOUNT"] = amount;

                DynamicObjectCollection entryObjs = ((DynamicObjectCollection)(bill[RECEIVEBILLENTRY]));
                foreach (DynamicObject entryObj in entryObjs)
                {
                    decimal recTotalAmountFor = Convert.ToDecimal(entryObj["RECTOTALAMOUNTFOR"]);
                    // Entry amounts also use the head's EXCHANGERATE, not SETTLERATE, applied to
                    // the RECTOTALAMOUNTFOR total from link creation.
                    decimal recTotalAmount = recTotalAmountFor * exchangerate;
                    entryObj["RECTOTALAMOUNT"] = recTotalAmount;
                    entryObj["REALRECAMOUNT"] = recTotalAmount;
                    entryObj["RECAMOUNT_E"] = recTotalAmount;
                    entryObj["SETTLERECAMOUNT"] = recTotalAmount;
                }
            }
        }
    }
}
