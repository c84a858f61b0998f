/*
 * Guards and completes the push from credit bills to other receivable bills. Before conversion,
 * OnGetSourceData refuses the push when a related credit bill is written off, and OnInSelectedRow
 * gives the selected-rows SQL and the credit bill table to a helper. After links are created,
 * OnAfterCreateLink fills the target's org chain, then contact unit, cost center and currency, and
 * calls SetBaseAmount last so the local amounts use the final exchange rate. REMARK carries part
 * of the contact-unit lookup key and is cleared once that lookup has run.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.CreditBill
{
    /// <summary>
    /// 挂账账单—添加转换插件
    /// </summary>
    [Description("挂账账单—其他应收单，单据转换插件")]
    public class CreditBillToOtherReceivableBill : AbstractDECommonConvert
    {
        /// <summary>
        /// Credit bill table name, handed to the org helper in OnInSelectedRow.
        /// </summary>
        string TConst_Table = "T_CRM_CreditBill";
        /// <summary>
        /// Each *Key name finds a target field through TargetBusinessInfo, and each *ORM name reads
        /// that field's value from a target data entity.
        /// </summary>
        string ConsignORgIdKey = "FSALEORGID";
        string ConsignORgIdORM = "SALEORGID";
        string SettleOrgIdKey = "FSETTLEORGID";
        string SettleOrgIdORM = "SETTLEORGID";
        string AttorneyOrgIdKey = "FPAYORGID";
        string AttorneyOrgIdORM = "FPAYORGID";

        /// <summary>
        /// 从数据库查询出原始单据数据包后的事件
        /// 如果需要对原始数据进行改变。arg事件实参中的原始数据arg.SourceData
        /// </summary>
        /// <param name="e"></param>
        public override void OnGetSourceData(GetSourceDataEventArgs e)
        {
            // The write-off check runs for each source row's bill number. The push is
            // refused if any credit bill sharing that bill's FPOSFLOWID has FISWRITEOFF='1'.
            base.OnGetSourceData(e);
            DynamicObjectCollection collection = e.SourceData;
            foreach (DynamicObject row in collection)
            {
                string billNo = row["FBILLNO"].ToString();
                // The query is parameterized with the bill number, and the inner select widens the
                // check to every bill sharing that bill's FPOSFLOWID.
                string sql = "select count(1) from T_CRM_CreditBill where FISWRITEOFF='1' and FPOSFLOWID in( select FPOSFLOWID from T_CRM_CreditBill WHERE FBILLNO=@FBILLNO)";
                // The scalar default is 0, so a query that returns nothing lets the row pass.
                if (DBUtils.ExecuteScalar<int>(base.Context, sql, 0, new SqlParam("@FBILLNO", KDDbType.String, billNo)) > 0)
                {
                    // Throwing on the first match stops the whole push, not just this row.
                    throw new KDException("", "挂账账单已经冲销,不能下推!");
                }
            }
        }
        /// <summary>
        /// 当从选择的单据中，挨行选择其中的任意一行后触发
        /// 返回的值，确定是否选择了这一行
        ///  补充业务规则:上游单据中调拨组织，其他应收单中的内部结算组织
        /// </summary>
        /// <param name="e"></param>
        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);
            // The credit bill table name lets the helper read the selected source rows.
            DEConvertServiceHelper.IsCanGetValidOrgId(base.Context, e.InSelectedRowsSQL, TConst_Table);
        }
        /// <summary>
        /// 转换单据保存前对单据进行调整
        /// 或对目标单据的数据包进行变更(创建关联关系之后)
        /// </summary>
        /// <param name="e"></param>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            //单据列表
            ExtendedDataEntity[] bills = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            //成本中心
            Field costCenterField = e.TargetBusinessInfo.GetField("FCOSTID");
            //调拨组织Field
            OrgField tranField = e.TargetBusinessInfo.GetField(ConsignORgIdKey) as OrgField;
            //内部结算组织Field
            OrgField insideField = e.TargetBusinessInfo.GetField(SettleOrgIdKey) as OrgField;
            //往来单位
            OrgField inOrgField = e.TargetBusinessInfo.GetField(AttorneyOrgIdKey) as OrgField;
            //联系单位
            Field contactUnitField = e.TargetBusinessInfo.GetField("FCONTACTUNIT");


            // listsettleorgid is taken after the first call, so it holds the settlement orgs that
            // call filled.
            var listconsignorgid = bills.Select(x => x[ConsignORgIdORM] as DynamicObject).Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();
            // First pass: distinct consignment org ids, with tranField as the source field and
            // insideField, through its OrgBizRel, as the field to fill.
            DEConvertServiceHelper.SetRelationOrgByOrg(base.Context, bills, listconsignorgid, tranField, insideField, insideField.OrgBizRel);
            var listsettleorgid = bills.Select(x => x[SettleOrgIdORM] as DynamicObject).Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();
            // Second pass moves one step along the chain, from the settlement org field to
            // inOrgField through inOrgField's OrgBizRel.
            DEConvertServiceHelper.SetRelationOrgByOrg(base.Context, bills, listsettleorgid, insideField, inOrgField, inOrgField.OrgBizRel);


            // Each key joins settlement org id and remark, e.g. org 100 with remark "A1" gives
            // "100&A1"; bills with an empty REMARK are skipped and duplicate keys are dropped.
            var contactUnitKeys = bills.Where(s => !ObjectUtils.IsNullOrEmpty(s["REMARK"])).Select(p => p[SettleOrgIdORM + "_Id"].ToString() + "&" + p["REMARK"].ToString()).Distinct().ToList();
            DEConvertServiceHelper.SetcontactUnitField(base.Context, bills, contactUnitKeys, contactUnitField, SettleOrgIdORM);
            for (int i = 0; i < bills.Length; i++)
            {
                DynamicObject dyobj = bills[i].DataEntity;
                // This has to stay after the contact-unit call, because REMARK is part of the keys
                // built above.
                dyobj["REMARK"] = null;//这里重置备注字段,置空
                DynamicObjectCollection dyobjdetail = (DynamicObjectCollection)dyobj["FEntity"];

                foreach (DynamicObject dy in dyobjdetail)
                {
                    // Each entry row gets FCOSTID set to base data id 88000. If the cache load
                    // finds nothing, the row keeps its current value.
                    SetFieldById(dy, costCenterField, 88000L);
                }
            }
            //汇率信息DE保留 跨组织CRM系统代垫费用模式的业务需求
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(Context, bills, e.TargetBusinessInfo, "FMAINBOOKSTDCURRID", "CURRENCYID", "FEXCHANGETYPE", "ExchangeRate", SettleOrgIdORM);

            //需求影响：跨组织场景，其他应收单的金额不随挂账账单的金额而变化。
            SetBaseAmount(bills);
        }


        /// <summary>
        /// 根据汇率计算生成的单据上的本位币金额
        /// </summary>
        private void SetBaseAmount(ExtendedDataEntity[] bills)
        {
            // Header totals use the header EXCHANGERATE. For example, AMOUNTFOR 100 at rate 6.5
            // gives 650, which goes into both AMOUNT and NOTAXAMOUNT. A null amount or rate
            // converts to 0.
            for (int i = 0; i < bills.Length; i++)
            {
                DynamicObject dyobj = bills[i].DataEntity;
                decimal amountfor = Convert.ToDecimal(dyobj["AMOUNTFOR"]);
                decimal exchangerate = Convert.ToDecimal(dyobj["EXCHANGERATE"]);
                decimal amount = amountfor * exchangerate;
                dyobj["AMOUNT"] = amount;
                dyobj["NOTAXAMOUNT"] = amount;
                DynamicObjectCollection dyobjdetail = (DynamicObjectCollection)dyobj["FEntity"];
                // Detail rows reuse the header rate with no rounding. For example, AMOUNTFOR_D 40
                // at 6.5 gives 260 for both NOTAXAMOUNT_D and AMOUNT_D.
                foreach (DynamicObject dydetail in dyobjdetail)
                {
                    decimal amountfordetail = Convert.ToDecimal(dydetail["AMOUNTFOR_D"]);
                    decimal amountdetail = amountfordetail * exchangerate;
                    dydetail["NOTAXAMOUNT_D"] = amountdetail;
                    dydetail["AMOUNT_D"] = amountdetail;
                }
            }
        }

        #region 其他方法
        /// <summary>
        /// The field must be a BaseDataField. The method loads the referenced object by id from the
        /// view service cache, using the field's referenced object type, then writes both the id
        /// property and the object property on the row.
        /// </summary>
        private void SetFieldById(DynamicObject dyobj, Field contactUnitField, long CustomerId)
        {
            BaseDataField baseDataField = contactUnitField as BaseDataField;
            var service = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            var Customers = service.LoadFromCache(base.Context, new object[] { CustomerId }, baseDataField.RefFormDynamicObjectType);
            // An empty result leaves the row untouched, so a missing id never raises an error
            // here.
            if (Customers.Length > 0)
            {
                baseDataField.RefIDDynamicProperty.SetValue(dyobj, Customers[0]["Id"]);
                baseDataField.DynamicProperty.SetValue(dyobj, Customers[0]);
            }

        }

        #endregion 其他方法
    }
}
