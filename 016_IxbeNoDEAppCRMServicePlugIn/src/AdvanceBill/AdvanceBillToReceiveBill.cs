/*
 * Converts the advance-receipt bill into the receipt bill, rebuilding the receipt entries and then
 * filling organisation, currency and base-currency amounts. OnAfterCreateLink binds one model
 * proxy to each target head in turn, empties RECEIVEBILLENTRY and adds one row per distinct source
 * settlement type. Each row holds that type's summed REALRECAMOUNT and, where the name exists, the
 * fixed collection purpose. AfterConvert then sets the pay organisation and two currency/rate
 * pairs, and SetBaseAmount converts amounts using the rate and the rebuilt rows.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.AdvanceBill
{
    /// <summary>
    ///签单协议预收单—收款单 单据转换插件
    /// </summary>
    [Description("签单协议预收单—收款单，单据转换插件")]
    public class AdvanceBillToReceiveBill : AbstractDECommonConvert
    {
        #region 常量
        private String EntityOrm = "FEntity";
        private string TConst_Table = "T_CRM_ADVANCEBILL";
        /// <summary>
        /// Property name of the head settlement organisation; its ids drive the pay-organisation
        /// lookup in AfterConvert.
        /// </summary>
        private string ConsignORgIdORM = "SETTLEORGID";
        private string AttorneyOrgIdKey = "FPAYORGID";
        private string AttorneyOrgIdORM = "FPAYORGID";
        #endregion

        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);
            string strSql = e.InSelectedRowsSQL;

            if (e.PkKey == EntityOrm + "_FEntryID")
            {
                strSql = strSql.Replace(EntityOrm + "_FEntryID", "FEntryID");
            }
            // Passes the selection SQL and the advance-bill table name to the shared helper.
            DEConvertServiceHelper.IsCanGetValidOrgId(Context, e.InSelectedRowsSQL, TConst_Table);
        }
        /// <summary>
        /// 生成关联关系后事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            ExtendedDataEntity[] aryResultBill = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            // One proxy serves every head; assigning DataObject per head makes CreateNewEntryRow
            // add rows to that head's entry collection.
            DynamicFormModelProxy fmp = GetModelProxy(e);
            for (int c = 0; c < aryResultBill.Length; c++)
            {
                DynamicObject dyBill = aryResultBill[c].DataEntity;
                // This reads the source entry at the same index as the bill, when there is one.
                var collectionEntrySrcSoureceBill = ((DynamicObjectCollection)dyBill["RECEIVEBILLSRCENTRY"]).ElementAtOrDefault(c)?["SRCSETTLETYPEID"] as DynamicObject;
                // Convert.ToInt32 gives 0 when there is no source entry at that index or it has no
                // settlement type.
                var performDepartmentIdSrcSourceBill = Convert.ToInt32(collectionEntrySrcSoureceBill?["Id"]);
                fmp.DataObject = dyBill;
                DynamicObjectCollection acctCommissionEntity = aryResultBill[c].DataEntity["RECEIVEBILLENTRY"] as DynamicObjectCollection;
                // Existing receipt entries are removed, so the rows built below replace what the
                // conversion mapped instead of adding to it.
                if (acctCommissionEntity != null && acctCommissionEntity.Count > 0)
                {
                    acctCommissionEntity.Clear();
                }
                // 去重
                var entities = aryResultBill[c].DataEntity["RECEIVEBILLSRCENTRY"] as DynamicObjectCollection;
                // Keeps one source entry per value under a SrcEntryComparer built on
                // SRCSETTLETYPEID_Id, so each settlement type yields a single receipt row.
                var enList = entities.Distinct(new SrcEntryComparer("SRCSETTLETYPEID_Id"));
                // i is both the insert position and the index used to address the new row in
                // acctCommissionEntity, the same collection the proxy adds to.
                int i = 0;
                foreach (var data in enList)
                {
                    var ent = e.TargetBusinessInfo.Entrys.FirstOrDefault(en => en.EntryName.Equals("RECEIVEBILLENTRY", StringComparison.OrdinalIgnoreCase));
                    fmp.CreateNewEntryRow(ent, i);
                    // data是分配目标，entities是分配源
                    var performDepartmentIdSettlePriceRate = entities.Where(d => d["SRCSETTLETYPEID_ID"].ToString() == data["SRCSETTLETYPEID_ID"].ToString()).Sum(d => Convert.ToDecimal(d["REALRECAMOUNT"]));
                    ((DynamicObjectCollection)acctCommissionEntity)[i]["SETTLETYPEID_ID"] = data["SRCSETTLETYPEID_ID"];
                    ((DynamicObjectCollection)acctCommissionEntity)[i]["SETTLETYPEID"] = data["SRCSETTLETYPEID"];
                    ((DynamicObjectCollection)acctCommissionEntity)[i]["RECTOTALAMOUNTFOR"] = performDepartmentIdSettlePriceRate;
                    ((DynamicObjectCollection)acctCommissionEntity)[i]["SETTLERECAMOUNTFOR"] = performDepartmentIdSettlePriceRate;
                    ((DynamicObjectCollection)acctCommissionEntity)[i]["REALRECAMOUNTFOR"] = performDepartmentIdSettlePriceRate;
                    ((DynamicObjectCollection)acctCommissionEntity)[i]["RECAMOUNTFOR_E"] = performDepartmentIdSettlePriceRate;
                    Field purposeIdField = e.TargetBusinessInfo.GetField("FPURPOSEID");
                    // Runs two queries per row: an existence count here, then the FID lookup in
                    // SetCollectionPurpose. If no purpose has this name, the row's purpose stays
                    // empty.
                    if (this.ExistCollectionPurpose("菜品收入"))
                    {
                        this.SetCollectionPurpose(purposeIdField, ((DynamicObjectCollection)acctCommissionEntity)[i], "菜品收入");
                    }
                    i++;
                }
            }
        }
        /// <summary>
        /// Works on e.Result, the converted heads, including the entry rows rebuilt in
        /// OnAfterCreateLink.
        /// </summary>
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            // 设置收款组织
            ExtendedDataEntity[] aryBill = e.Result.FindByEntityKey("FBillHead");
            Field receiveOrgField = e.TargetBusinessInfo.GetField("FSETTLEORGID");
            // Cast to OrgField because its OrgBizRel is passed below, while receiveOrgField is
            // passed as a plain Field.
            OrgField AttorneyOrgField = e.TargetBusinessInfo.GetField(AttorneyOrgIdKey) as OrgField;
            Field FContactUnitField = e.TargetBusinessInfo.GetField("FCONTACTUNIT");
            var receiveOrgIds = aryBill.Select(x => x[ConsignORgIdORM] as DynamicObject)
                .Where(p => !ObjectUtils.IsNullOrEmpty(p))
                .Distinct()
                .Select(s => Convert.ToInt64(s["Id"]))
                .ToList();
            DEConvertServiceHelper.SetRelationOrgByOrg(Context, aryBill, receiveOrgIds, receiveOrgField, AttorneyOrgField, AttorneyOrgField.OrgBizRel);
            //设置本位币、币别、兑换类型、汇率
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(Context, aryBill, e.TargetBusinessInfo,
                "FMAINBOOKCURID", "CURRENCYID", "FEXCHANGETYPE", "EXCHANGERATE", AttorneyOrgIdORM);
            // This second pass uses the same main-book and exchange-type fields to fill the
            // settlement currency SETTLECUR and rate SETTLERATE; both passes key on the pay
            // organisation.
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(Context, aryBill, e.TargetBusinessInfo,
            "FMAINBOOKCURID", "SETTLECUR", "FEXCHANGETYPE", "SETTLERATE", AttorneyOrgIdORM);
            // Runs after the currency passes, since it multiplies by EXCHANGERATE.
            SetBaseAmount(aryBill);
        }
        /// <summary>
        /// Scales foreign amounts by the head's EXCHANGERATE, not SETTLERATE. RECEIVEAMOUNTFOR 1000
        /// at rate 0.9 puts 900 into RECEIVEAMOUNT, REALRECAMOUNT and RECAMOUNT, and an entry with
        /// RECTOTALAMOUNTFOR 400 gets 360 in its four base fields.
        /// </summary>
        private void SetBaseAmount(ExtendedDataEntity[] bills)
        {
            for (int i = 0; i < bills.Length; i++)
            {
                DynamicObject dyBill = bills[i].DataEntity;
                decimal amountFor = Convert.ToDecimal(dyBill["RECEIVEAMOUNTFOR"]);
                decimal exchangeRate = Convert.ToDecimal(dyBill["EXCHANGERATE"]);
                decimal billamount = amountFor * exchangeRate;
                dyBill["RECEIVEAMOUNT"] = billamount;
                dyBill["REALRECAMOUNT"] = billamount;
                dyBill["RECAMOUNT"] = billamount;

                DynamicObjectCollection entitys = (DynamicObjectCollection)dyBill["RECEIVEBILLENTRY"];
                foreach (DynamicObject entity in entitys)
                {
                    decimal Fee_Amount = Convert.ToDecimal(entity["RECTOTALAMOUNTFOR"]);
                    decimal FeeAmount = Fee_Amount * exchangeRate;
                    entity["RECTOTALAMOUNT"] = FeeAmount;
                    entity["REALRECAMOUNT"] = FeeAmount;
                    entity["RECAMOUNT_E"] = FeeAmount;
                    entity["SETTLERECAMOUNT"] = FeeAmount;
                }
            }
        }
        /// <summary>
        /// 设置结算方式
        /// </summary>
        /// <param name="billEntry"></param>
        /// <param name="settleTypeId"></param>
        /// <param name="settleTypeField"></param>
        private void SetSettleTypeField(DynamicObject billEntry, int settleTypeId, Field settleTypeField)
        {
            BaseDataField baseDataField = settleTypeField as BaseDataField;
            IViewService viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            DynamicObject[] settleTypeEntitys = viewService.LoadFromCache(base.Context, new object[] { settleTypeId }, baseDataField.RefFormDynamicObjectType);
            if (settleTypeEntitys.Length > 0)
            {
                baseDataField.RefIDDynamicProperty.SetValue(billEntry, settleTypeId);
                baseDataField.DynamicProperty.SetValue(billEntry, settleTypeEntitys[0]);
            }
        }
        /// <summary>
        /// 收款类型
        /// </summary>
        /// <param name="fname"></param>
        /// <returns></returns>
        private bool ExistCollectionPurpose(string fname)
        {
            string sqlstr = "select COUNT(*) from T_CN_RECPAYPURPOSE_L where FNAME=@FNAME";
            SqlParam param = new SqlParam("@FNAME", KDDbType.String, fname);
            int count = DBUtils.ExecuteScalar<int>(base.Context, sqlstr, 0, new SqlParam[]
            {
         param
            });
            return count > 0;
        }
        /// <summary>
        /// 收款类型
        /// </summary>
        /// <param name="purposeIdField"></param>
        /// <param name="billEntry"></param>
        private void SetCollectionPurpose(Field purposeIdField, DynamicObject billEntry, string strCollPurpose)
        {
            int fid = this.GetCollectionPurposeFid(strCollPurpose);
            BaseDataField baseDataField = purposeIdField as BaseDataField;
            IViewService viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            DynamicObject[] collectionPurposeEntitys = viewService.LoadFromCache(base.Context, new object[] { fid }, baseDataField.RefFormDynamicObjectType);
            if (collectionPurposeEntitys.Length > 0)
            {
                baseDataField.RefIDDynamicProperty.SetValue(billEntry, fid);
                baseDataField.DynamicProperty.SetValue(billEntry, collectionPurposeEntitys[0]);
            }
        }
        /// <summary>
        /// 根据名称得到收款用途表(T_CN_RECPAYPURPOSE)主表的内码
        /// </summary>
        /// <param name="fname"></param>
        /// <returns></returns>
        private int GetCollectionPurposeFid(string fname)
        {
            string sqlstr = "select FID from T_CN_RECPAYPURPOSE_L where FNAME=@FNAME";
            SqlParam param = new SqlParam("@FNAME", KDDbType.String, fname);
            return DBUtils.ExecuteScalar<int>(base.Context, sqlstr, 0, new SqlParam[]
          {
             param
          });
        }
        /// <summary>
        /// Same pattern for a customer id: the field is set only when the id loads from the cache.
        /// </summary>
        private void SetPayUnitField(DynamicObject dyobjBill, long FCustomerId, Field payUnitField)
        {
            BaseDataField baseDataField = payUnitField as BaseDataField;
            IViewService viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            DynamicObject[] settleTypeEntitys = viewService.LoadFromCache(base.Context, new object[] { FCustomerId }, baseDataField.RefFormDynamicObjectType);
            if (settleTypeEntitys.Length > 0)
            {
                baseDataField.RefIDDynamicProperty.SetValue(dyobjBill, FCustomerId);
                baseDataField.DynamicProperty.SetValue(dyobjBill, settleTypeEntitys[0]);
            }
        }
    }
}
