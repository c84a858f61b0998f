/*
 * Customizes the purchase order form for a store self-purchase variant. PreOpenForm decides once
 * whether the order is a self-purchase one, using the BillType open parameter or the parent
 * form's. That flag then drives the default bill type, the material lookup filter, the form titles
 * and which of the two call-logistics buttons is shown. Editing price, discount or tax on a line
 * recomputes the tax-inclusive net price and both line amounts. The price list is copied from a
 * temp field on new or converted bills. When the form is opened from one particular parent page,
 * the price list accepts only changes that follow an F7 selection, which BeforeF7Select signals
 * through a shared flag.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.PlugIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("采购订单单据插件")]
    public class DEPurchaseOrderEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// The open parameter "BillType" must equal this value exactly, case-sensitive, for the
        /// order to count as a self-purchase order.
        /// </summary>
        private const string BillType = "MDZCDD_JALMEREN";

        /// <summary>
        /// Set only in PreOpenForm and read by every later event, so the variant is fixed for the
        /// life of the form.
        /// </summary>
        private bool isSelfOrder = false;

        private int deleteMaterialID = 0;

        /// <summary>
        /// Set by BeforeF7Select when the price list lookup opens, and consumed by the next
        /// BeforeUpdateValue on that field. Any other change path finds it false.
        /// </summary>
        bool isPricelistChanged = false;

        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            object buiType = e.OpenParameter.GetCustomParameter("BillType");

            // The form's own parameter wins. The parent page is consulted only when the form's
            // parameter is absent and a parent page id exists.
            if (buiType == null && !string.IsNullOrWhiteSpace(e.OpenParameter.ParentPageId))
            {
                buiType = this.GetParentFormView(e.Context, e.OpenParameter.ParentPageId).OpenParameter.GetCustomParameter("BillType");
            }
            this.isSelfOrder = buiType != null && buiType.ToString() == BillType;
        }

        public override void OnInitialize(InitializeEventArgs e)
        {
            // The default bill type is set before base.OnInitialize so that it is already in place
            // when base initialization runs.
            if (this.isSelfOrder)
            {
                ((BillOpenParameter)e.Paramter).DefaultBillTypeId = "604ad16362b7e1";
            }
            base.OnInitialize(e);
        }


        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            // This guard applies only when the parent page id matches this fixed value. From any
            // other parent, the price list changes freely.
            if(e.Key.ToString().ToUpper() == "FPRICELISTID" && this.View.OpenParameter.ParentPageId== "642b4b16-608f-44d0-ad0a-56615528f5a6")
            {
                if(!isPricelistChanged)
                {
                    // A change not preceded by an F7 lookup is rejected. An accepted change clears
                    // the flag, so each lookup allows exactly one update.
                    e.Cancel = true;
                    return;
                }
                else
                {
                    isPricelistChanged = false;
                }
            }
        }

        public override void OnShowConvertOpForm(ShowConvertOpFormEventArgs e)
        {
            base.OnShowConvertOpForm(e);
            switch (e.ConvertOperation)
            {
                case FormOperationEnum.NoteFlowPush:
                    List<ConvertBillElement> op = e.Bills as List<ConvertBillElement>;
                    // The estimate-goods target is dropped from the push choices. If it is not in
                    // the list, FirstOrDefault gives null and Remove leaves the list as it was.
                    ConvertBillElement removeElement = op.Where(c => { return c.FormID == "DE_CD_EstimateGoods"; }).FirstOrDefault();
                    op.Remove(removeElement);
                    break;
                default:
                    break;
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FPRICE":
                case "FENTRYDISCOUNTRATE":
                case "FENTRYTAXRATE":
                    // All three inputs are read back from the row, so editing any one of them
                    // recomputes from the current values of all three. A change to FQty alone does
                    // not enter this branch.
                    decimal price = decimal.Parse((this.View.Model.GetValue("FPrice", e.Row)).ToString());
                    decimal discountRate = decimal.Parse((this.View.Model.GetValue("FEntryDiscountRate", e.Row)).ToString());
                    decimal taxRate = decimal.Parse((this.View.Model.GetValue("FEntryTaxRate", e.Row)).ToString());
                    // Rates are percentages and the discount is subtracted. For
                    // example, price 10, discount 5 and tax 13 give 10 × 0.95 × 1.13 = 10.735.
                    this.View.Model.SetValue("FTaxNetPrice", price * (1 - discountRate / 100) * (1 + taxRate / 100), e.Row);

                    decimal qty= decimal.Parse((this.View.Model.GetValue("FQty", e.Row)).ToString());
                    // The entry amount excludes tax and the all amount includes it. With the same
                    // numbers and qty 2, they come to 19 and 21.47.
                    this.View.Model.SetValue("FEntryAmount", price * (1 - discountRate / 100) * qty, e.Row);
                    this.View.Model.SetValue("FAllAmount", price * (1 - discountRate / 100) * qty * (1 + taxRate / 100), e.Row);
                    this.View.UpdateView("FEntryAmount");
                    this.View.UpdateView("FAllAmount");

                    // Running each field's update service lets any logic configured on these
                    // fields react to the values set here.
                    this.View.InvokeFieldUpdateService("FTaxNetPrice", e.Row);
                    this.View.InvokeFieldUpdateService("FEntryAmount", e.Row);
                    this.View.InvokeFieldUpdateService("FAllAmount", e.Row);
                    break;
                default:
                    break;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FPRICELISTID":
                    isPricelistChanged = true;
                    break;
                case "FMATERIALID":
                    if (this.isSelfOrder)
                    {
                        // The own-purchase condition is appended with "and" to any existing filter
                        // rather than replacing it, so filters set by the base class or earlier
                        // plug-ins still apply.
                        if (string.IsNullOrWhiteSpace(e.ListFilterParameter.Filter))
                        {
                            e.ListFilterParameter.Filter = " FIsOwnPurchase = '1'";
                        }
                        else
                        {
                            e.ListFilterParameter.Filter += " and FIsOwnPurchase = '1'";
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public override void BeforeBindData(EventArgs e)
        {
            base.BeforeBindData(e);
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // SetPriceList and the column visibility run for every variant. The title and button
            // logic below then takes one of three paths: a self-purchase order, a pushed bill with
            // the fixed bill type, or any other bill.
            SetPriceList();
            this.SetThildMallColumnsVisible();
            if (this.isSelfOrder)
            {
                LocaleValue title;
                LocaleValue innerTitle;

                if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
                {
                    title = new LocaleValue("门店自采订单 - 新增");
                    innerTitle = new LocaleValue("门店自采订单");
                }
                else
                {
                    title = new LocaleValue("门店自采订单 - 修改");
                    innerTitle = new LocaleValue("门店自采订单");
                }
                // 清单头
                this.View.SetFormTitle(title);
                this.View.SetInnerTitle(innerTitle);

                // 修改单据类型为不可编辑;
                this.View.GetControl("FBillTypeID").Enabled = false;

                //替换点击"呼叫物流"按钮行为；
                this.View.GetMainBarItem("tbCallList").Visible = false;
                //新增"呼叫物流"按钮：
                this.View.GetMainBarItem("tbSPCallList").Visible = true;
            }
            else if (this.View.OpenParameter.CreateFrom.ToString().Trim() == "Push")
            {
                // A bill pushed from another bill with the same fixed bill type gets the
                // self-purchase titles and button even though isSelfOrder is false. For a pushed
                // bill of any other type, this branch leaves the buttons as they are.
                DynamicObject billType = this.Model.GetValue("FBillTypeID") as DynamicObject;
                if (billType != null)
                {
                    if (billType["Id"].ToString() == "604ad16362b7e1")
                    {

                        LocaleValue title;
                        LocaleValue innerTitle;

                        title = new LocaleValue("门店自采订单 - 新增");
                        innerTitle = new LocaleValue("门店自采订单");

                        // 清单头
                        this.View.SetFormTitle(title);
                        this.View.SetInnerTitle(innerTitle);

                        //替换点击"呼叫物流"按钮行为；
                        this.View.GetMainBarItem("tbCallList").Visible = false;
                        //新增"呼叫物流"按钮：
                        this.View.GetMainBarItem("tbSPCallList").Visible = true;
                    }
                }

            }
            else
            {
                // Ordinary orders show the standard call-logistics button and hide the
                // self-purchase one.
                this.View.GetMainBarItem("tbCallList").Visible = true;
                this.View.GetMainBarItem("tbSPCallList").Visible = false;
            }
        }

        public override void AfterUpdateViewState(EventArgs e)
        {
            base.AfterUpdateViewState(e);
            // SetPriceList runs again here as well as in AfterBindData, so the copy from the temp
            // field is applied again each time the view state refreshes.
            SetPriceList();
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBELECSCALEDATA":
                    QueryElecScaleData();
                    break;
                default:
                    break;
            }
        }

        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);
            switch (e.BarItemKey.ToUpper()) // 新建、保存时，必须再判断一次
            {
                // New and save reset the titles, so the self-purchase titles are set again here.
                // After a save, the edit title appears only once the form status is EDIT.
                case "TBSNEW":
                case "TBNEW":
                    if (this.isSelfOrder)
                    {
                        this.View.SetFormTitle(new LocaleValue("门店自采订单 - 新增"));
                        this.View.SetInnerTitle(new LocaleValue("门店自采订单"));
                    }
                    break;
                case "TBSAVE":
                case "TBSPLITSAVE":
                    if (this.isSelfOrder && this.View.OpenParameter.Status == OperationStatus.EDIT)
                    {
                        this.View.SetFormTitle(new LocaleValue("门店自采订单 - 修改"));
                        this.View.SetInnerTitle(new LocaleValue("门店自采订单"));
                    }
                    break;
                default:
                    break;
            }
            DynamicObject billType = this.Model.GetValue("FBillTypeID") as DynamicObject;
            // This is the same rule AfterBindData uses. Here it always sets both buttons, so a
            // pushed bill of another type ends up with the standard button shown.
            bool showSPCall = this.isSelfOrder || (this.View.OpenParameter.CreateFrom.ToString().Trim() == "Push" && billType != null && billType["Id"].ToString() == "604ad16362b7e1");
            this.View.GetMainBarItem("tbCallList").Visible = !showSPCall;
            this.View.GetMainBarItem("tbSPCallList").Visible = showSPCall;
        }
        /// <summary>
        /// 设置第三方商城相关列是否可见；之所以通过代码控制隐藏/显示，是不希望用户感知中台的概念。
        /// </summary>
        private void SetThildMallColumnsVisible()
        {
            var commonService = ServiceFactory.GetLocalService<ICommonService>();
            var orgId = Convert.ToInt64((this.View.Model.GetValue("FPurchaseOrgId") as DynamicObject)["Id"]);
            // The purchase organization's parameter is read as text and compared with "true"
            // ignoring case. Any other value, including false, hides the four columns.
            var isPush2ThirdMall = commonService.GetSystemProfile(this.Context, orgId, "PUR_SystemParameter", "FAutoPurchaseToShXsdd", false).ToString();
            if (!StringUtils.EqualsIgnoreCase(isPush2ThirdMall, "true"))
            {
                // Columns are only ever hidden here, never shown, so when the parameter is true
                // they keep the form's default visibility.
                this.View.GetControl("FThirdMallBillNo").Visible = false;
                this.View.GetControl("FThirdMallDate").Visible = false;
                this.View.GetControl("FThirdMallBillStatus").Visible = false;
                this.View.GetControl("FThirdMallRemarks").Visible = false;
            }
        }
        /// <summary>
        /// 汇总同一物料的数量
        /// </summary>
        /// <param name="materialID"></param>
        private void SetSumQty(int materialID)
        {
            DynamicObjectCollection horEntrys = this.View.Model.DataObject["POOrderEntry"] as DynamicObjectCollection;
            // The total is summed over every entry with the same material. For example, two rows
            // of material 7 holding 3 and 4 units both receive 7.
            decimal sumqty = horEntrys.Where(p => ((p["MaterialId_id"]).ToString() == materialID.ToString())).Select(p => (decimal)p["SUMUNITQTY"]).Sum();
            foreach (DynamicObject entry in horEntrys)
            {
                if (Convert.ToInt32(entry["MaterialId_Id"]) == materialID)
                {
                    // Seq is treated as 1-based and contiguous, so Seq minus one is used as the
                    // row index.
                    this.View.Model.SetValue("FSumQty", sumqty, Convert.ToInt32(entry["Seq"]) - 1);
                }
            }
        }

        private void SetPriceList()
        {
            // The price list is copied only for a plain new bill or for a bill opened by
            // converting selected rows. Edited bills keep their stored price list.
            if((this.View.OpenParameter.Status == OperationStatus.ADDNEW && this.View.OpenParameter.CreateFrom == CreateFrom.Default)
                || this.View.OpenParameter.CreateFrom == CreateFrom.ConvertOpenFormBySelected)
            {
                // If the temp field is empty, FPriceListId is left unchanged.
                DynamicObject priceCatalog = View.Model.GetValue("FPriceListIDtemp") as DynamicObject;
                if (priceCatalog != null)
                {
                    var priceListId = Convert.ToInt64(priceCatalog["Id"]);
                    this.View.Model.SetValue("FPriceListId", priceListId);
                }
                
            }

        }
        /// <summary>
        /// 打开电子秤数据查询界面；
        /// </summary>
        private void QueryElecScaleData()
        {
            ListShowParameter para = new ListShowParameter();
            para.FormId = "JALMEREN_ElectronicScaleData";

            // The open style comes from the shared helper so that it matches how the current view
            // was shown.
            IxbeNo.Core.SCM.Common.SetFormOpenStyle(this.View, para);

            // The scale-data form receives the source and target form ids and the current order's
            // primary key as custom parameters.
            para.CustomParams.Add("SourceBillId", "PUR_PurchaseOrder");
            para.CustomParams.Add("TargetBillId", "STK_InStock");
            para.CustomParams.Add("Id", this.Model.DataObject["Id"].ToString());
            this.View.ShowForm(para);
        }
    }
}
