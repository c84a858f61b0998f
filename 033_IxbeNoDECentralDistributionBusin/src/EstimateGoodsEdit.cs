/*
 * Bill plug-in for the document whose entry is FEstimateEntity. A bill opened directly gets a
 * default currency, exchange type and exchange rate. A bill created by a push instead sets
 * FIsPushed on its ancestor views the first time. On approve, a manually generated bill can be
 * held while a push-way form is shown; its answer is written to the bill and rows, the bill is
 * saved, and approve is clicked again. Other handlers toggle the meal-times fields, look up a
 * default vendor, round net demand quantities and reset the push way on reject.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;
using IxbeNo.Core.SCM;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.SCM.Business;
using IxbeNo.SCM.Stock.Business.PlugIn;
using Newtonsoft.Json;
using System;
using System.Data;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class EstimateGoodsEdit : IxbeNo.DE.Core.PlugIn.AbstractCYBillPlugIn
    {
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            
            // A pushed bill sets FIsPushed to "1" on the grandparent view, and on that view's
            // parent when there is one. This happens only once per plug-in instance, because
            // isNotCreate is then cleared. Pushed bills never get SetDefault.
            if (View.OpenParameter.CreateFrom == CreateFrom.Push)
            {
                if (isNotCreate)
                {
                    this.View.ParentFormView.ParentFormView.Model.SetValue("FIsPushed", "1");
                    if (!this.View.ParentFormView.ParentFormView.ParentFormView.IsNullOrEmpty())
                    {
                        this.View.ParentFormView.ParentFormView.ParentFormView.Model.SetValue("FIsPushed", "1");
                    }
                    isNotCreate = false;
                    return;
                }
            }
            else
            {
                this.SetDefault();
            }
        }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Both fields stay hidden unless the requiring organisation is set and its
            // FIsShowMealTimes parameter is true; FSrcBillNo always shares the meal-times
            // visibility.
            bool isShowMealTimes = false;
            if (this.View.Model.GetValue("FRequireOrgId") != null)
            {
                var fRequireOrgId = this.View.Model.GetValue("FRequireOrgId") as DynamicObject;
                long orgId = Convert.ToInt64(fRequireOrgId["Id"]);
                isShowMealTimes = Convert.ToBoolean(SystemParameterServiceHelper.GetParamter(this.Context, orgId, 0, "JALMEREN_GroupMealSystemParameter", "FIsShowMealTimes"));
            }
            this.View.GetControl("FMealTimes").SetCustomPropertyValue("visible",isShowMealTimes);
            this.View.GetControl("FSrcBillNo").SetCustomPropertyValue("visible", isShowMealTimes);
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {

            // The base handler is called after the switch, so it sees any Cancel set below.
            switch (e.BarItemKey)
            {
                case "tbSplitApprove":
                case "tbApprove":
                    {
                        //单据生成方式：人工生成 才弹出已维护选择自动转换的系统参数
                        if (this.Model.GetValue("FAutoPushWay").ToString() != "0")
                        {
                            // A value other than "0" skips the prompt and approve goes ahead. Once
                            // the prompt has written a different way, the repeated approve click
                            // below passes straight through here.
                            break;
                        }

                        var entity = this.Model.BillBusinessInfo.GetEntity("FEstimateEntity");
                        var EntityData = this.Model.GetEntityDataObject(entity);
                        bool isOnlyAutoPurcByRule = false;
                        // The flag turns on when any one row has FIsDelivery equal to
                        // FIsOwnPurchase, whether both are true or both false.
                        foreach (var entityRow in EntityData)
                        {
                            if (Convert.ToBoolean(entityRow["FIsDelivery"]).Equals(Convert.ToBoolean(entityRow["FIsOwnPurchase"])))
                            {
                                isOnlyAutoPurcByRule = true;                                
                            }                           
                        }

                        var cService = ServiceFactory.GetLocalService<ICommonService>();
                        var fRequireOrgId = (DynamicObject)this.Model.GetValue("FRequireOrgId");
                        long orgId = Convert.ToInt64((fRequireOrgId["Id"]).ToString());                        
                        // Each parameter is read for the requiring organisation with false as the
                        // default and compared, ignoring case, to the text "true"; any one of the
                        // four being on is enough.
                        var sChkAutoYHSQ = cService.GetSystemProfile(this.Context, orgId, "DE_CD_SystemParameter", "FChkAutoYHSQ", false).ToString();
                        var sAutoCreatePurOrder = cService.GetSystemProfile(this.Context, orgId, "DE_CD_SystemParameter", "FAutoCreatePurOrder", false).ToString();
                        var sAutoCreatePurApply = cService.GetSystemProfile(this.Context, orgId, "DE_CD_SystemParameter", "FAutoCreatePurApply", false).ToString();
                        var sAutoCreateWGZB = cService.GetSystemProfile(this.Context, orgId, "DE_CD_SystemParameter", "FAutoCreateWGZB", false).ToString();

                        if (isOnlyAutoPurcByRule && (
                            StringUtils.EqualsIgnoreCase(sChkAutoYHSQ, "true") ||
                            StringUtils.EqualsIgnoreCase(sAutoCreatePurOrder, "true") ||
                            StringUtils.EqualsIgnoreCase(sAutoCreatePurApply, "true") ||
                            StringUtils.EqualsIgnoreCase(sAutoCreateWGZB, "true")
                            ))
                        {
                            // The current approve is cancelled while the form is open, and the
                            // callback replays it.
                            var showParameter = new DynamicFormShowParameter();
                            showParameter.FormId = "DE_CD_ChooseWayPush";
                            showParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                            showParameter.SyncCallBackAction = true;
                            this.View.ShowForm(showParameter, delegate (FormResult result)
                            {
                                // Closing the form without a return value leaves the bill
                                // untouched and the approve cancelled.
                                if (result.ReturnData != null)
                                {
                                    // The bill is saved and then the same toolbar item is clicked
                                    // again, so approve re-enters this handler with the chosen way
                                    // already in FAutoPushWay.
                                    var pushWay = result.ReturnData.ToString();
                                    //获取返回值后进行回写单据
                                    this.Model.SetValue("FAutoPushWay", pushWay);
                                    // Only the rows that triggered the prompt get
                                    // FChooseWayToPush; the other rows keep their value.
                                    // EntityData is the collection captured before the form
                                    // opened.
                                    foreach (var entityRow in EntityData)
                                    {
                                        if (Convert.ToBoolean(entityRow["FIsDelivery"]) == Convert.ToBoolean(entityRow["FIsOwnPurchase"]))
                                        {
                                            entityRow["FChooseWayToPush"] = pushWay;
                                        }
                                    }

                                    //保存单据
                                    this.View.InvokeFormOperation("Save");
                                    //调用自己本身的工具栏按钮触发审核逻辑
                                    this.View.GetMenu("ToolBar").ItemClick(e.BarItemKey);
                                }
                            });

                            //界面打开暂停此次操作
                            e.Cancel = true;

                        }

                        break;
                    }
                case "tbReject":
                    {                        
                            // Rejecting sets FAutoPushWay back to 0, so the next approve goes
                            // through the prompt check again.
                            ClearAutoPushWay();                      
                        break;
                    }
            }
            base.BarItemClick(e);
        }
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                // When the default purchasing organisation changes and a material is chosen,
                // FDefaultVendor is filled from the material's purchase data. An empty new value
                // or no material leaves the vendor unchanged.
                case "FDEFAULTPURCHASEORGID":
                    {
                        if(e.NewValue.IsNullOrEmpty())
                        {
                            break; 
                        }
                        if(this.Model.GetValue("FMaterialId") == null)
                        {
                            break;
                        }
                        var FDefaultPurchaseOrgId = Convert.ToInt64(e.NewValue);
                        var requireOrgId = Convert.ToInt64((this.Model.GetValue("FRequireOrgId") as DynamicObject)["Id"]);
                        var FMaterialMASTERId = CommonExpand.GetDynamicValue(this.Model.GetValue("FMaterialId") as DynamicObject,"MSTERID",0L);
                        var cService = ServiceFactory.GetLocalService<ICommonService>();
                        var FVendorIdOrg= cService.GetSystemProfile(this.Context, requireOrgId, "DE_CD_SystemParameter", "FVendorIdOrg", "0").ToString();
                        // The parameter FVendorIdOrg (default "0") chooses which organisation's
                        // copy of the material is read: "0" uses the new purchasing organisation,
                        // and anything else uses the requiring organisation. For example, org 100
                        // and master 1001 read T_BD_MATERIAL where FUSEORGID = 100 and FMASTERID =
                        // 1001.
                        long orgId = StringUtils.EqualsIgnoreCase(FVendorIdOrg, "0")? FDefaultPurchaseOrgId: requireOrgId;
                        var sql1 = $@"SELECT TBMP.FDEFAULTVENDORID
                        FROM T_BD_MATERIAL TBM
                        INNER JOIN t_bd_MaterialPurchase TBMP ON TBMP.FMATERIALID = TBM.FMATERIALID 
                        WHERE TBM.FUSEORGID = {orgId} AND TBM.FMASTERID = {FMaterialMASTERId}";
                        // When no row matches, 0 is written to FDefaultVendor.
                        var FDEFAULTVENDORID = DBUtils.ExecuteScalar<long>(this.Context, sql1,0L);
                        this.Model.SetValue("FDefaultVendor",FDEFAULTVENDORID);
                        break;
                    }                
                default:
                    {
                        break;
                    }
            }

        }
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            // Each of the three entry buttons rounds every net demand quantity to a whole number
            // in its own mode; any other key does nothing. For 2.4, tbInteger gives 2, tbUpInteger
            // gives 3 and tbDownInteger gives 2.
            BOSEnums.Enu_RoundType enu_RoundType = BOSEnums.Enu_RoundType.Round;
            //按BarItemKey匹配当前按钮类型
            switch (e.BarItemKey)
            {
                //四舍五入
                case "tbInteger":
                    enu_RoundType = BOSEnums.Enu_RoundType.Round;
                    RoundQty(enu_RoundType);                    
                    break;
                //向上取整
                case "tbUpInteger":
                    enu_RoundType = BOSEnums.Enu_RoundType.Up;
                    RoundQty(enu_RoundType);
                    break;
                //向下取整
                case "tbDownInteger":
                    enu_RoundType = BOSEnums.Enu_RoundType.roundDown;
                    RoundQty(enu_RoundType);
                    break;
            }
        }

        /// <summary>
        /// 取整方法
        /// </summary>
        /// <param name="roundType"></param>
        private void RoundQty( BOSEnums.Enu_RoundType roundType)
        {
            var entity = this.Model.BillBusinessInfo.GetEntity("FEstimateEntity");
            var EntityData = this.Model.GetEntityDataObject(entity);
         
            foreach (var entityRow in EntityData)
            {
                // A scale of 0 means rounding to whole units.
                var qty = Kingdee.BOS.Core.Util.FieldFormatterUtil.MathRound(Convert.ToDecimal(entityRow["FNetDemandQty"]), roundType, 0);
               
                // The row index is taken as Seq minus 1, which relies on Seq numbering the rows 1,
                // 2, 3 in order.
                var entryIndex=Convert.ToInt16(entityRow["Seq"])-1;
                this.Model.SetValue("FNetDemandQty", qty, entryIndex);
            }
        }
        private void ClearAutoPushWay()
        {
            this.Model.SetValue("FAutoPushWay", 0);
        }

        /// <summary>
        /// Starts true and is cleared by the first pushed creation, so the ancestor flags are set
        /// once per plug-in instance.
        /// </summary>
        private bool isNotCreate = true;

        private void SetDefault()
        {
            // Field keys for the shared SCM helper, which fills the default currency and exchange
            // type from FApplicationOrgId. The rate is set only afterwards, because
            // SetExchangeRate reads those fields.
            GetLocalCurrencyArgs args = new GetLocalCurrencyArgs(
                "1", "FApplicationOrgId",
                "FExchangeTypeId", "FCurrencyIdBase", "FCurrencyId", "", "");
            SCMCommon.SetDefCurrencyAndExchangeType(this, args);
            SetExchangeRate();
        }

        /// <summary>
        /// 设置汇率
        /// </summary>
        private void SetExchangeRate()
        {
            DynamicObject baseCurrency = (DynamicObject)this.Model.GetValue("FCurrencyIdBase");
            DynamicObject fromCurrency = (DynamicObject)this.Model.GetValue("FExchangeTypeId");
            DynamicObject toCurrency = (DynamicObject)this.Model.GetValue("FCurrencyId");
            // If any of the three fields is still empty, the rate is left as it is.
            if (baseCurrency == null || fromCurrency == null || toCurrency == null)
            {
                return;
            }
            long baseCurrencyId = Convert.ToInt64(baseCurrency["Id"]);
            int fromCurrencyID = Convert.ToInt32(fromCurrency["Id"]);
            long toCurrencyId = Convert.ToInt64(toCurrency["Id"]);

            DateTime appDate = (DateTime)(this.Model.GetValue("FAppDate"));

            // When the base currency equals the bill currency, the rate is exactly 1 and no lookup
            // is made.
            if (baseCurrencyId == toCurrencyId)
            {
                this.Model.SetValue("FExchangeRate", 1);
                return;
            }
            // The lookup passes the bill currency, base currency and exchange type ids, with
            // FAppDate as both dates. Key is the rate, and Value is the number of decimals used as
            // the editor's Scale; for example, a Value of 6 shows six decimals.
            var exchageRate = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetExchangeRateAndDecimal(this.Context,
            toCurrencyId, baseCurrencyId, fromCurrencyID, appDate, appDate);
            this.Model.SetValue("FExchangeRate", exchageRate.Key);
            this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale = Convert.ToInt16(exchageRate.Value);
        }
    }
}
