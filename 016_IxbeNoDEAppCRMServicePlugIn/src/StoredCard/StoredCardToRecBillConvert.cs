/*
 * Builds receipt bills from stored-card journal data during a bill conversion. After links are
 * created, the receipt entries produced by the model are discarded and rebuilt, one entry per
 * distinct source settlement type, each carrying the summed received amount of that type. After
 * conversion, it sets the relation organizations, the receipt purpose of every entry, and the
 * currency and settlement currency fields, then converts amounts to base currency. Entries are
 * rebuilt before AfterConvert runs, and its base-amount step reads RECTOTALAMOUNTFOR from those
 * rebuilt entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.StoredCard
{
    /// <summary>
    /// 储值卡—收款单，单据转换插件
    /// </summary>
    [Description(" 储值卡—收款单，单据转换插件")]
    public class StoredCardToRecBillConvert : AbstractDECommonConvert
    {
        #region 变量        
        private string TConst_Table = "T_CRM_CARDJOURNALACCOUNT";
        private string ConsignORgIdKey = "FSETTLEORGID";
        private string ConsignORgIdORM = "SETTLEORGID";
        private string AttorneyOrgIdKey = "FPAYORGID";
        private string AttorneyOrgIdORM = "FPAYORGID";
        private int BrtypeId = 108;
        /// <summary>
        /// Entity keys of the receipt entry rows written by this plug-in and of the source entry
        /// rows they are grouped from.
        /// </summary>
        protected const String RECEIVEBILLENTRY = "RECEIVEBILLENTRY";
        protected const String RECEIVEBILLSRCENTRY = "RECEIVEBILLSRCENTRY";
        #endregion

        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);
            //判断当前用户是否有有效授权组织
            DEConvertServiceHelper.IsCanGetValidOrgId(this.Context, e.InSelectedRowsSQL, TConst_Table);
        }

        //创建链接之后
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);

            //设置分录收款类型
            ExtendedDataEntity[] billHeads = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            // One model proxy is reused for all bills. Its DataObject is repointed at each bill in
            // turn before rows are created, so the rows created below go to the current bill.
            var dynComSource = GetModelProxy(e);
            foreach (ExtendedDataEntity item in billHeads)
            {
                dynComSource.DataObject = item.DataEntity;

                DynamicObjectCollection recEntitys = item.DataEntity[RECEIVEBILLENTRY] as DynamicObjectCollection;
                if (recEntitys != null && recEntitys.Count > 0)
                {
                    //去掉模型带出的分录数据
                    recEntitys.Clear();
                }
                var sourceEntitys = item.DataEntity[RECEIVEBILLSRCENTRY] as DynamicObjectCollection;
                // Keeps one source entry per settlement type, as judged by SrcEntryComparer on
                // SRCSETTLETYPEID_Id. These entries only decide how many target rows are made and
                // which type each row gets.
                var realSrcEntitys = sourceEntitys.Distinct(new SrcEntryComparer("SRCSETTLETYPEID_Id"));

                var index = 0;
                foreach (var data in realSrcEntitys)
                {
                    var entity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals(RECEIVEBILLENTRY, StringComparison.OrdinalIgnoreCase));
                    dynComSource.CreateNewEntryRow(entity, index);
                    // Sums REALRECAMOUNT over every source entry whose settlement type ID text
                    // matches, not just the distinct one. For example, type A entries of 100 and
                    // 50 and a type B entry of 30 give two rows, 150 and 30. The same sum fills
                    // all four amount fields of the row.
                    var sumRealAmount = sourceEntitys.Where(d => d["SRCSETTLETYPEID_ID"].ToString() == data["SRCSETTLETYPEID_ID"].ToString()).Sum(d => Convert.ToDecimal(d["REALRECAMOUNT"]));
                    // Writing by index assumes the row just created sits at position index of
                    // recEntitys, which was emptied above.
                    recEntitys[index]["RECTOTALAMOUNTFOR"] = sumRealAmount;
                    recEntitys[index]["SETTLERECAMOUNTFOR"] = sumRealAmount;
                    recEntitys[index]["REALRECAMOUNTFOR"] = sumRealAmount;
                    recEntitys[index]["RECAMOUNTFOR_E"] = sumRealAmount;
                    recEntitys[index]["SETTLETYPEID_ID"] = data["SRCSETTLETYPEID_ID"];
                    recEntitys[index]["SETTLETYPEID"] = data["SRCSETTLETYPEID"];
                    index = index + 1;
                }
            }
        }
        //转换之后
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);

            // Headers are read from the conversion result here, whereas OnAfterCreateLink uses the
            // target entities.
            ExtendedDataEntity[] billHeads = e.Result.FindByEntityKey("FBillHead");

            OrgField ConsignOrgCol = e.TargetBusinessInfo.GetField(ConsignORgIdKey) as OrgField;
            OrgField AttorneyOrgCol = e.TargetBusinessInfo.GetField("FPAYORGID") as OrgField;

            //设置被关联组织
            List<long> ConsignIDorgId = billHeads.Select(x => x[this.ConsignORgIdORM] as DynamicObject).Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();
            // Relation organizations come from distinct, non-empty settlement organizations, with
            // the pay organization filled through its business relation.
            DEConvertServiceHelper.SetRelationOrgByOrg(this.Context, billHeads, ConsignIDorgId, (Field)ConsignOrgCol, (Field)AttorneyOrgCol, AttorneyOrgCol.OrgBizRel);
            //设置收款类型

            var purposeField = e.TargetBusinessInfo.GetField("FPURPOSEID");
            BaseDataField purposeCol = purposeField as BaseDataField;
            var viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            // The purpose record with ID 89000 is loaded once from the view cache. If none comes
            // back, entries keep their current purpose.
            DynamicObject[] BrtypeObj = viewService.LoadFromCache(this.Context, new object[] { 89000 }, purposeCol.RefFormDynamicObjectType);
            for (int i = 0; i < billHeads.Length; i++)
            {
                var bill = billHeads[i].DataEntity;
                if (BrtypeObj.Length > 0)
                {
                    DynamicObjectCollection entrys = (DynamicObjectCollection)bill[RECEIVEBILLENTRY];
                    foreach (DynamicObject entry in entrys)
                    {
                        // Both the ID property and the object property of the field are written,
                        // so the entry carries the ID as well as the loaded record.
                        purposeCol.RefIDDynamicProperty.SetValue(entry, BrtypeObj[0]["Id"]);
                        purposeCol.DynamicProperty.SetValue(entry, BrtypeObj[0]);
                    }
                }
            }

            //设置本位币相关的字段
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(this.Context, billHeads, e.TargetBusinessInfo, "FMAINBOOKCURID", "CURRENCYID", "FEXCHANGETYPE", "EXCHANGERATE", this.AttorneyOrgIdORM);
            //结算币别对应税务本位币
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(this.Context, billHeads, e.TargetBusinessInfo, "FMAINBOOKCURID", "SETTLECUR", "FEXCHANGETYPE", "SETTLERATE", this.AttorneyOrgIdORM);

            // Runs after both currency calls, which are keyed on the pay organization, and
            // multiplies only by EXCHANGERATE; SETTLERATE plays no part in these amounts.
            SetBaseAmount(billHeads);
        }

        /// <summary>
        /// Converts the header RECEIVEAMOUNTFOR into RECEIVEAMOUNT, REALRECAMOUNT and RECAMOUNT,
        /// and each entry's RECTOTALAMOUNTFOR into its four base fields, all at the header rate.
        /// For example, 150 at rate 0.5 gives 75 in each field.
        /// </summary>
        private void SetBaseAmount(ExtendedDataEntity[] bills)
        {
            for (int i = 0; i < bills.Length; i++)
            {
                var bill = bills[i].DataEntity;
                decimal totalAmt = Convert.ToDecimal(bill["RECEIVEAMOUNTFOR"]);
                decimal exchangRate = Convert.ToDecimal(bill["EXCHANGERATE"]); //币别汇率
                decimal baseTotalAmt = totalAmt * exchangRate;
                bill["RECEIVEAMOUNT"] = baseTotalAmt;
                bill["REALRECAMOUNT"] = baseTotalAmt;
                bill["RECAMOUNT"] = baseTotalAmt;

                DynamicObjectCollection entity = (DynamicObjectCollection)bill["RECEIVEBILLENTRY"];
                foreach (var row in entity)
                {
                    decimal entryAmt = Convert.ToDecimal(row["RECTOTALAMOUNTFOR"]);
                    decimal entryBaseAmt = entryAmt * exchangRate;
                    row["RECTOTALAMOUNT"] = entryBaseAmt;
                    row["REALRECAMOUNT"] = entryBaseAmt;
                    row["RECAMOUNT_E"] = entryBaseAmt;
                    row["SETTLERECAMOUNT"] = entryBaseAmt;
                }
            }
        }


    }
    /// <summary>
    /// Plain data holder with one property per settle-type attribute, with flag-like members typed
    /// as char. It has no behaviour of its own.
    /// </summary>
    class SettleTypeInfo
    {
        public int FId { get; set; }
        public string FNumber { get; set; }
        public string FName { get; set; }
        public string FSettleCategory { get; set; }
        public string FPayChargePerson { get; set; }
        public string FType { get; set; }
        public string FPayType { get; set; }
        public char FIsNeedPayCharge { get; set; }
        public int FAuditorID { get; set; }
        public DateTime FAuditDate { get; set; }
        public char FForbidStatus { get; set; }
        public int FForbidderID { get; set; }
        public string Ab { get; set; }
        public DateTime FForbidDate { get; set; }
        public int BlncTypeIndex { get; set; }
        public char FIsSYSPreset { get; set; }
        public decimal Rate { get; set; }
        public char NotTaking { get; set; }
        public char IsBillPrnt { get; set; }
        public char IsAutoOpenCashBox { get; set; }
        public char IsNeedChange { get; set; }
    }
}
