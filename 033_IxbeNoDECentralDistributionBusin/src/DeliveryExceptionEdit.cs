/*
 * A bill-editing plug-in for a distribution exception notice. On a new bill that is not a copy it
 * fills in default currencies and the exchange rate, and it keeps the exchange rate and each row's
 * tax rate in step with field edits. The TBHANDLE toolbar button traces the notice back through
 * store receipts to outbound (SAL_OUTSTOCK) IDs and runs CheckExceptiton with type 0 (return) and
 * type 1 (replenishment). For each type that still has qualifying entry rows it pushes new bills,
 * then SetHandleStatus writes A or B to both the view and the notice table. The tax-combination
 * system parameter is read at most once per plug-in instance and cached in a field.
 */
#pragma warning disable
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Business.Bill.Service.Tax;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.App.CentralDistribution.ServicePlugIn;
using IxbeNo.DE.Common;
using IxbeNo.SCM.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;


namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 配送异常通知单-单据维护界面插件
    /// </summary>
    [Description("配送异常通知单,单据维护界面插件")]
    public class DeliveryExceptionEdit : AbstractBillPlugIn
    {  
        /// <summary>
        /// 是否启用增值税组合（缓存）
        /// </summary>
        private Nullable<bool> isUseTaxCombination = null;
        /// <summary>
        /// 在创建了数据包之后发生
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateModelData(EventArgs e)
        {
            // Copied bills skip SetDefault, so their currency and exchange-rate values are not
            // reset here.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW
                && this.View.OpenParameter.CreateFrom != CreateFrom.Copy)
            {
                this.SetDefault();
            }
        }
        /// <summary>
        /// 值更改事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The key is upper-cased before matching, so every case label must be written in upper
            // case.
            switch (e.Field.Key.ToUpper())
            {
                case "FHANDLESTATUS":
                    // After a handle-status change the model's changed flag is cleared, including
                    // when SetHandleStatus sets the value from code.
                    this.View.Model.DataChanged = false;
                    break;
                case "FMATERIALID":
                    DynamicObject matObj = Model.GetValue("FMaterialId", e.Row) as DynamicObject;
                    // A cleared material returns early and leaves the row's tax rate as it was.
                    if (matObj == null)
                        return;
                    // A default tax rate is looked up only when the tax-combination parameter is
                    // off.
                    if (!IsUseTaxCombination())
                    {
                        this.SetDefaultTaxRate(e.Row);
                    }
                    break;
                case "FLOCALCURRID":
                case "FEXCHANGETYPEID":
                case "FSETTLECURRID":
                case "FDATE":
                    // Any of these four fields can change the rate, so each one triggers a full
                    // recompute from the current field values.
                    this.SetExchangeRate();
                    break;
            }

        }

        /// <summary>
        /// 自定义菜单事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            try
            {
                // Other toolbar items only run the base handling.
                if (e.BarItemKey.ToUpperInvariant() == "TBHANDLE")
                {
                    string dstatus = "";
                    object tmpDStatus = this.View.Model.GetValue("FDocumentStatus");
                    if (tmpDStatus != null)
                    {
                        dstatus = tmpDStatus.ToString();
                        // Only a document status of "C" (audited) can be handled; any other status
                        // shows the error below.
                        if (dstatus == "C")
                        {
                            //要获取进退货单关联配送退货单获取分录，根据是否已经达到退货数量上限，用来判断是否需要推退货，生成补货
                            long fid = Convert.ToInt64(this.View.Model.GetPKValue());
                            // The result is either outbound bill IDs, later placed inside SQL IN
                            // lists, or a text containing "false" together with an error message.
                            string sPoFids = DoSearchUpperAndUpperBill.DoSearchSrcPO(fid, this.Context, "配送异常通知单", "DE_SCMS_DistUnusualNotice", "FEntity", "门店收货单", "DE_SCMS_ALLOTRECEIPT", "FEntity", "配送出库单", "SAL_OUTSTOCK", "FEntity");
                            if (sPoFids.Contains("false"))
                            {
                                // The "false" marker is stripped and the rest is shown as the
                                // reason for stopping.
                                this.View.ShowErrMessage(sPoFids.Replace("false", ""), "",MessageBoxType.Advise);
                                return;
                            }
                            // The FID, FSTOCKORGID and FBILLNO rows loaded here are the source set
                            // for both pushes below.
                            string query = string.Format(@"SELECT FID, FSTOCKORGID, FBILLNO FROM T_SAL_OUTSTOCK WHERE FID in ({0}) ", sPoFids);
                            // 执行SQL,查询源单基本信息（订单ID 销售组织ID 订单编号）
                            DynamicObjectCollection dynList = DBUtils.ExecuteDynamicObject(this.Context, query);

                            // Messages from both pushes are collected here so one dialog can
                            // report them together.
                            string message = string.Empty;
                            //下推退单
                            bool canTZPush = CheckExceptiton(0, sPoFids);
                            // Type 0 is true while some audited outbound entry has delivered
                            // quantity above its returned quantity.
                            if (canTZPush)
                            {
                                // Pushes the outbound bills to return bills (SAL_RETURNSTOCK) and
                                // appends each operation result message on its own line.
                                Dictionary<string, object> dicCZ = CDConvertCommon.AutoPush(this.Context, dynList, "SAL_OUTSTOCK", "SAL_RETURNSTOCK", "下推【配送退货单】", "cc921b69-5793-4e79-8603-bb98146d8292", FormOperationEnum.Select,"4dab5950aad4424fbe8777d415d4e632");
                                foreach (var operateResult in dicCZ["OperateResult"] as OperateResultCollection)
                                {
                                    message = message + operateResult.Message + "\r\n";
                                }
                                // The check is run again after the push: status A if rows still
                                // qualify, B if none are left.
                                this.SetHandleStatus(0, sPoFids);
                            }
                            //下推出库生成补货
                            bool canBFPush = CheckExceptiton(1, sPoFids);
                            if (canBFPush)
                            {
                                // Replenishment pushes the outbound bills to new SAL_OUTSTOCK
                                // bills with a submit operation.
                                Dictionary<string, object> dicBCRK = CDConvertCommon.AutoPush(this.Context, dynList, "SAL_OUTSTOCK", "SAL_OUTSTOCK", "下推【配送补货单】", "53b87c76-4c1e-47d3-8c03-c07a3bb69d34", FormOperationEnum.Submit,"5aa7b5ad43a3df");
                                foreach (var operateResult in dicBCRK["OperateResult"] as OperateResultCollection)
                                {
                                    message = message + operateResult.Message + "\r\n";
                                }
                                // The word replacement runs over the whole collected message, so
                                // any return-push messages added earlier are rewritten too.
                                message = message.Replace("出库", "补货");
                                // When both pushes run, this call runs after the type-0 call and
                                // overwrites its status, so the final value comes from the type-1
                                // check.
                                this.SetHandleStatus(1, sPoFids);
                            }
                            if (canTZPush || canBFPush)
                            {
                                this.View.ShowMessage(message, MessageBoxType.Advise);
                            }
                            else
                            {
                                // With nothing to push, type 2 makes CheckExceptiton return false,
                                // so SetHandleStatus writes B. The guard skips that write when the
                                // status is already B.
                                if (this.View.Model.GetValue("FHandleStatus").ToString() != "B")
                                {
                                    SetHandleStatus(2, sPoFids);
                                }
                                this.View.ShowMessage("没有数据需要处理！", MessageBoxType.Advise);
                            }
                        }
                        else
                        {
                            this.View.ShowErrMessage("单据状态不是‘审核’状态！", "", MessageBoxType.Tips);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception in the handling, including one from the pushes or SQL, is reported
                // as an error instead of propagating.
                this.View.ShowErrMessage("下推异常配送单错误！" + ex.Message, "", MessageBoxType.Tips);
            }
        }
        #region 赋初值到模型

        /// <summary>
        /// 对默认值进行赋值
        /// </summary>
        private void SetDefault()
        {
            //默认赋值币别及汇率类型
            GetLocalCurrencyArgs currlocalArgs = new GetLocalCurrencyArgs(
                "1",
                "FOrgId",
                "FEXCHANGETYPEID",
                "FLOCALCURRID",
                "FSettleCurrId", "", "");
            // The currency and exchange-type fields must be filled first, because SetExchangeRate
            // reads all three of them.
            SCMCommon.SetDefCurrencyAndExchangeType(this, currlocalArgs);
            this.SetExchangeRate();
        }

        /// <summary>
        /// 设置汇率
        /// </summary>
        private void SetExchangeRate()
        {
            DynamicObject dobjLocal = (DynamicObject)this.View.Model.GetValue("FLocalCurrId");
            DynamicObject dobjExchange = (DynamicObject)this.View.Model.GetValue("FExchangeTypeId");
            DynamicObject dobjSettle = (DynamicObject)this.View.Model.GetValue("FSettleCurrId");
            // If any of the three references is empty, the current rate is kept unchanged.
            if (dobjLocal == null || dobjExchange == null || dobjSettle == null)
            {
                return;
            }
            int localId = Convert.ToInt32(dobjLocal["Id"]);
            int exchangeID = Convert.ToInt32(dobjExchange["Id"]);
            int settleId = Convert.ToInt32(dobjSettle["Id"]);
            DateTime date = this.View.Model.GetValue("FDate") == null ? DateTime.MinValue : (DateTime)this.View.Model.GetValue("FDate");
            // Same currency or no date gives a rate of 1 without a lookup. For example, local ID 1
            // and settlement ID 1 give a rate of 1.
            if (localId == settleId || date == DateTime.MinValue)
            {
                this.View.Model.SetValue("FExchangeRate", 1);
                return;
            }
            // The rate runs from settlement to local currency, with the bill date passed as both
            // date bounds. Value holds the number of decimal places.
            KeyValuePair<decimal, int> keyValue = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, settleId, localId, exchangeID, date, date);
            this.View.Model.SetValue("FExchangeRate", keyValue.Key);
            // The rate field's display scale is set to the decimals returned with the rate.
            this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale = Convert.ToInt16(keyValue.Value);
        }
        /// <summary>
        /// 是否组合增值税
        /// </summary>
        /// <returns></returns>
        private bool IsUseTaxCombination()
        {
            if (!isUseTaxCombination.HasValue)
            {
                // Setting false before the query means a null parameter is cached as false, so the
                // parameter is read at most once per instance.
                isUseTaxCombination = false;
                object ret = SystemParameterServiceHelper.GetParamter(this.Context, -1, -1, "TM_SystemParameter", "ENABLEDTAXMIX", 0);
                if (ret != null)
                {
                    isUseTaxCombination = Convert.ToBoolean(ret);
                }
            }
            return isUseTaxCombination.Value;
        }
        /// <summary>
        /// 设置默认的进项税率
        /// </summary>
        private void SetDefaultTaxRate(int row)
        {
            // The condition uses the tax type and the material on the given row.
            TaxRuleConditionParam param = this.PrepareTaxRuleConditionParam(TaxType.OutTax, "FMaterialId", row);
            TaxService taxservice = new TaxService();
            TaxRuleResult result = taxservice.GetTaxRuleResult(param, this.View.Context);
            // When the rule has no default, the row's tax rate is left untouched.
            DynamicObject taxRate = result.DefaultValue;
            if (taxRate != null)
            {
                this.Model.SetValue("FEntryTaxRate", Convert.ToDecimal(taxRate["TaxRate"]), row);
                // The field's update services are run for this row, as they would be after a
                // manual edit.
                this.View.InvokeFieldUpdateService("FEntryTaxRate", row);
            }
        }
        /// <summary>
        /// 准备默认进项税率自动计算的参数
        /// </summary>
        /// <param name="type"></param>
        /// <param name="materialKey"></param>
        /// <returns></returns>
        private TaxRuleConditionParam PrepareTaxRuleConditionParam(TaxType type, string materialKey, int row)
        {
            TaxRuleConditionParam param = new TaxRuleConditionParam();
            // 获取业务主组织
            OrgField field = this.View.BillBusinessInfo.GetFieldList()
                .Where(p => p is OrgField && (p as OrgField).IsMainOrg == 1)
                .Select(p => p as OrgField)
                .FirstOrDefault();
            // The main organization is the first OrgField with IsMainOrg equal to 1. If there is
            // none, or it is empty, MainBusinessOrg keeps its default.
            if (field != null)
            {
                object mainOrg = this.View.Model.GetValue(field.Key);
                if (mainOrg != null)
                {
                    DynamicObject mainOrgdy = mainOrg as DynamicObject;
                    // A value that is not a DynamicObject gives -1.
                    param.MainBusinessOrg = mainOrgdy == null ? -1 : int.Parse(mainOrgdy["Id"].ToString());
                }
            }
            // 业务类型
            param.TaxType = type;
            // 单据
            param.Bill = this.View.BillBusinessInfo.GetForm().Id;
            // 单据类型
            object billtype = this.Model.GetValue("FBillTypeID");
            // The bill type is passed as its string form, or null when empty.
            param.BillType = billtype == null ? null : billtype.ToString();
            // 交易对象
            param.PartnerType = Kingdee.BOS.Business.Bill.Service.Tax.PartnerType.Supplier;

            // A supplier's tax category is read from the first SupplierFinance row, so the
            // supplier is expected to have at least one.
            object supplier = this.Model.GetValue("FSupplierId");
            if (supplier != null)
            {
                DynamicObject supplierDyn = (DynamicObject)supplier;
                param.SupplierOrCustomer = supplierDyn["Id"].ToString();
                param.TaxCategoryForSupplierOrCustomer = ((DynamicObjectCollection)supplierDyn["SupplierFinance"])[0]["FTaxType_Id"].ToString();
            }
            // 物料
            DynamicObject material = (DynamicObject)Model.GetValue(materialKey, row);
            if (material != null)
            {
                param.Material = material["Id"].ToString();
                // The material's tax category likewise comes from the first MaterialBase row.
                param.TaxCategoryForMaterial = ((DynamicObjectCollection)material["MaterialBase"])[0]["TaxType_Id"].ToString();
            }
            return param;
        }
        /// <summary>
        /// 检测妥投、拒收异常
        /// </summary>
        /// <param name="exceptionType">是否妥投或拒收</param>
        /// <param name="FIDs">要操作的出库单ID</param>
        /// <returns></returns>
        private bool CheckExceptiton(int exceptionType, string FIDs)
        {
            StringBuilder sb = new StringBuilder();

            // Example of type 0: delivered 10 and returned 4 qualifies; delivered 10 and returned
            // 10 does not.
            if (exceptionType == 0)
            {
                //妥投异常通知，需要判断  
                sb.AppendLine(@"select a.FENTRYID from T_SAL_OUTSTOCKENTRY a inner join T_SAL_OUTSTOCK b on a.FID=b.FID ");
                sb.AppendLine(@" inner join T_SAL_OUTSTOCKENTRY_R r on a.FID=r.FID and a.FENTRYID=r.FENTRYID ");
                sb.AppendLine(string.Format(@" where a.FID in ({0}) ", FIDs));
                sb.AppendLine(@" and a.FBaseCDUNQty > r.FBaseReturnQty and b.FDOCUMENTSTATUS='C'");//配送数量大于已退货数量，则是可以再发生退货行为

            }
            else if (exceptionType == 1)
            {
                //拒收异常
                sb.AppendLine(@"select a.FENTRYID from T_SAL_OUTSTOCKENTRY a inner join T_SAL_OUTSTOCK b on a.FID=b.FID ");
                sb.AppendLine(@" inner join T_SAL_OUTSTOCKENTRY_R r on a.FID=r.FID and a.FENTRYID=r.FENTRYID ");
                sb.AppendLine(string.Format(@" where a.FID in ({0}) ", FIDs));
                // Type 1 limits rows to one fixed bill type and audited status.
                sb.AppendLine(@" and b.FBillTypeID = 'ee5d5daffb2b424a9fa831a46fac2d5a' and b.FDOCUMENTSTATUS='C' ");//是补货单，审核状态
                // Example: unit quantity 5, received 8, abnormal 3 and repair quantity 0
                // qualifies. Any repair quantity above 0 excludes the row.
                sb.AppendLine(@" and (R.FBASEABNORMALQTYM>0 and r.FRepairJNQty=0 and a.FBASEUNITQTY < r.FBASECDRECQTYM) ");//门店收货异常数量大于0并且没有补货记录，并且补货数量小于签收数量 
            }
            else
            {
                // Any other type returns false without running a query.
                return false;
            }

            DynamicObjectCollection dynCol = DBUtils.ExecuteDynamicObject(Context, sb.ToString());
            // True when at least one entry row matches.
            return dynCol != null && dynCol.Count > 0;
        }
        /// <summary>
        /// 设置界面上的单据状态
        /// </summary>
        /// <param name="exceptionType">是否妥投异常或者拒收异常</param>
        /// <param name="FIDs">要操作的出库单ID</param>
        private void SetHandleStatus(int exceptionType, string FIDs)
        {
            string FHandleStatus = string.Empty;
            // The status reflects the same query after any push: A while rows still qualify, B
            // when none are left.
            if (CheckExceptiton(exceptionType, FIDs))
            {
                FHandleStatus = "A";
                this.View.Model.SetValue("FHandleStatus", "A");
            }
            else
            {
                FHandleStatus = "B";
                this.View.Model.SetValue("FHandleStatus", "B");
            }
            // The status is also written straight to the notice table by primary key, separately
            // from the model value set above.
            DBUtils.Execute(Context, String.Format(@"update T_SCMS_DistUnusualNotice set FHandleStatus='{0}' where FID = {1}", FHandleStatus, Convert.ToInt64(View.Model.GetPKValue())));
        }
        #endregion
    }
}
