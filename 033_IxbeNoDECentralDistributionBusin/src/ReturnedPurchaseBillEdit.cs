/*
 * Turns the purchase return bill into a store purchase return variant when it is opened under
 * certain CASEKey values, and retitles its list the same way. The bill plug-in keeps that choice
 * in isReturnPur. PreOpenForm sets the flag and switches to a fixed layout for new or copy-add
 * bills whose own CASEKey is ZBTHD or whose parent page's CASEKey is ZBTHDLB. OnInitialize repeats
 * the key check for any bill opened from a parent page, whatever its status. AfterBindData and
 * AfterBarItemClick read the flag to choose the titles and to decide which of tbCallList and
 * tbCDCallList is shown. AfterBindData also sets the visibility of third mall and cost fields from
 * the FAutoPurchaseToShXsdd purchasing parameter. The list plug-in picks its title from its own
 * CASEKey or its parent's.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.BasedataController.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;
using System.ComponentModel;
using Kingdee.BOS.Core.SqlBuilder;
using IxbeNo.DE.Contracts;
/// <summary>
/// 采购退料单插件
/// </summary>
namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 采购退料单表单插件
    /// </summary>
    [Description("采购退料单表单插件")]
    public class ReturnedPurchaseBillEdit : AbstractCYBillPlugIn
    {
        //是否为采购退料
        private bool isReturnPur = false;
        /// <summary>
        /// 执行打开单据之前事件
        /// </summary>
        /// <param name="e"></param>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            // The cast means OpenParameter must be a BillOpenParameter. Only a default new bill or
            // a copy-add passes this check, so edited or viewed bills never get the layout switch
            // here.
            if ((e.OpenParameter.Status.ToString() == "ADDNEW" && ((BillOpenParameter)e.OpenParameter).CreateFrom == CreateFrom.DefaultAddNew) || ((BillOpenParameter)e.OpenParameter).CreateFrom == CreateFrom.CopyAdd)
            {
                if (!string.IsNullOrWhiteSpace(e.OpenParameter.ParentPageId))
                {
                    var actionID = e.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : e.OpenParameter.GetCustomParameter("CASEKey").ToString();
                    // From a parent page, either this form's own CASEKey ZBTHD or the parent
                    // view's CASEKey ZBTHDLB selects the store return variant. A missing key
                    // counts as an empty string.
                    if (actionID == "ZBTHD" || (this.GetParentFormView(e.Context, e.OpenParameter.ParentPageId).OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.GetParentFormView(e.Context, e.OpenParameter.ParentPageId).OpenParameter.GetCustomParameter("CASEKey").ToString()) == "ZBTHDLB")
                    {
                        e.OpenParameter.LayoutId = "a0aaf673-45e1-4102-bb6f-78204cea6e6a";
                        // FormMetaData is reloaded from the cache for the new LayoutId so the
                        // metadata matches the chosen layout.
                        e.OpenParameter.FormMetaData = FormMetaDataCache.GetCachedFormMetaData(e.Context, e.OpenParameter.FormId, e.OpenParameter.LayoutId);
                        isReturnPur = true;
                    }
                }
                else
                {
                    // Without a parent page, only the form's own CASEKey is checked.
                    var actionID = e.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : e.OpenParameter.GetCustomParameter("CASEKey").ToString();
                    if (actionID == "ZBTHD")
                    {
                        e.OpenParameter.LayoutId = "a0aaf673-45e1-4102-bb6f-78204cea6e6a";
                        e.OpenParameter.FormMetaData = FormMetaDataCache.GetCachedFormMetaData(e.Context, e.OpenParameter.FormId, e.OpenParameter.LayoutId);
                        isReturnPur = true;
                    }
                }
            }
            base.PreOpenForm(e);
        }
        /// <summary>
        /// 初始化事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {
           
            var billTypeField = View.BusinessInfo.GetField("FBillTypeID");
            // There is no status check here, so a child page opened for an existing bill from a
            // ZBTHDLB parent also gets the flag. The flag is only ever set to true and is never
            // cleared.
            if (!string.IsNullOrWhiteSpace(View.OpenParameter.ParentPageId))
            {
                var actionID = View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : View.OpenParameter.GetCustomParameter("CASEKey").ToString();

                if (actionID == "ZBTHD" || (View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "ZBTHDLB")
                {
                    isReturnPur = true;
                }
            }
            base.OnInitialize(e);
        }
        /// <summary>
        /// 绑定数据后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            SetThildMallColumnsVisible();
            if (View.OpenParameter.Status.ToString() == "ADDNEW")
            {
                // For a new bill, the update logic attached to FStockDeptId is run once, passing
                // -1 as the row.
                View.InvokeFieldUpdateService("FStockDeptId", -1);
            }
            // The store variant shows tbCDCallList instead of tbCallList and gets add or edit
            // titles depending on the open status.
            if (isReturnPur)
            {
                View.GetMainBarItem("tbCallList").Visible = false;
                View.GetMainBarItem("tbCDCallList").Visible = true;
                LocaleValue formTitle;
                if (View.OpenParameter.Status == OperationStatus.ADDNEW)
                {
                    // The add title is used for the new status; any other status gets the edit
                    // title.
                    formTitle = new LocaleValue(ResManager.LoadKDString("门店采购退货单 - 新增", "016061000001044", SubSystemType.DE, new object[0]));
                }
                else
                {
                    formTitle = new LocaleValue(ResManager.LoadKDString("门店采购退货单 - 修改", "016061000001045", SubSystemType.DE, new object[0]));
                }
                LocaleValue CENTERIDValue = new LocaleValue(ResManager.LoadKDString("门店采购退货单", "016061000001046", SubSystemType.DE, new object[0]));
                View.SetFormTitle(formTitle);
                View.SetInnerTitle(CENTERIDValue);
            }
            else 
            {
                View.GetMainBarItem("tbCallList").Visible = true;
                View.GetMainBarItem("tbCDCallList").Visible = false;
            }
            SetCostVisible();
        }
        /// <summary>
        /// 工具栏操作后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSNEW":
                case "TBNEW":
                    // After a new command, the store variant's titles are reset to the add text.
                    if (isReturnPur)
                    {
                        LocaleValue formTitle = new LocaleValue(ResManager.LoadKDString("门店采购退货单 - 新增", "016061000001035", SubSystemType.DE, new object[0]));
                        LocaleValue CENTERIDValue = new LocaleValue(ResManager.LoadKDString("门店采购退货单", "016061000001034", SubSystemType.DE, new object[0]));
                        View.SetFormTitle(formTitle);
                        View.SetInnerTitle(CENTERIDValue);
                    }
                    break;
                case "TBSAVE":
                case "TBSPLITSAVE":
                    // After a save in edit status, the titles show the edit text.
                    if (isReturnPur && View.OpenParameter.Status == OperationStatus.EDIT)
                    {
                        {
                            LocaleValue formTitle = new LocaleValue(ResManager.LoadKDString("门店采购退货单 - 修改", "016061000001035", SubSystemType.DE, new object[0]));
                            LocaleValue CENTERIDValue = new LocaleValue(ResManager.LoadKDString("门店采购退货单", "016061000001034", SubSystemType.DE, new object[0]));
                            View.SetFormTitle(formTitle);
                            View.SetInnerTitle(CENTERIDValue);
                        }
                    }
                    break;
            }
            // Runs after every button, whatever its key, so the two list buttons always follow
            // isReturnPur.
            View.GetMainBarItem("tbCallList").Visible = !isReturnPur;
            View.GetMainBarItem("tbCDCallList").Visible = isReturnPur;
        }
        /// <summary>
        /// Finds the base data record whose number matches. It returns null when fieldKey is not a
        /// base data field. Otherwise it builds the field's usual query for the given entity row,
        /// replaces the filter with the controller's number filter, and returns the first loaded
        /// record, or null when none matches.
        /// </summary>
        private DynamicObject GetBaseDataByByNumber(string fieldKey, string number, int row)
        {
            Field field = this.View.BusinessInfo.GetField(fieldKey);
            if (!(field is BaseDataField))
            {
                return null;
            }

            BaseDataField baseDataField = field as BaseDataField;
            DynamicObject entityRow = this.Model.GetEntityDataObject(baseDataField.Entity, row);

            QueryBuilderParemeter paremeter = baseDataField.BuildQueryParemeter(this.Model, entityRow);
            paremeter.FilterClauseWihtKey = baseDataField.Controller.BuildCoreFilterWithNumber(new BuildCoreFilterWithNumberArgs(this.Model, baseDataField, number, entityRow));

            DynamicObject[] objs = BusinessDataServiceHelper.Load(this.Context, baseDataField.RefFormDynamicObjectType, paremeter);

            DynamicObject baseObj = objs.FirstOrDefault();

            return baseObj;
        }
        /// <summary>
        /// Loads the bill types of form PUR_MRB and returns null when FBillTypeID is not a bill
        /// type field or has no bill type info. A number of ZBTH or ALL keeps every type, while any
        /// other number drops the type numbered ZBTH. For example, number "X" gives the filter
        /// FBILLFORMID = 'PUR_MRB' AND FNUMBER &lt;&gt; 'ZBTH'.
        /// </summary>
        private DynamicObject[] GetBillType(string fieldKey, string number, int row)
        {
            BillTypeField field = this.View.BusinessInfo.GetField("FBillTypeID") as BillTypeField;
            if (field == null || field.BillTypeInfo.Count == 0)
            {
                return null;
            }
            BaseDataField baseDataField = field;
            ComboFieldEditor billType = this.View.GetControl<ComboFieldEditor>("FBillTypeID");
            DynamicObject entityRow = this.Model.GetEntityDataObject(baseDataField.Entity, row);

            QueryBuilderParemeter paremeter = baseDataField.BuildQueryParemeter(this.Model, entityRow);
            paremeter.FilterClauseWihtKey =$@"FBILLFORMID = 'PUR_MRB'";
            if (!(number == "ZBTH" || number == "ALL"))
            {
                paremeter.FilterClauseWihtKey += " AND FNUMBER <> 'ZBTH'";
            }

            DynamicObject[] objs = BusinessDataServiceHelper.Load(this.Context, field.BillTypeInfo[0].DynamicObjectType, paremeter);
            
            return objs;
        }
        /// <summary>
        /// 成本价、成本金额显示，都隐藏，可在特征配置中配置针对角色再显示
        /// </summary>
        private void SetCostVisible()
        {
            // Each price and cost field below is set visible under the GetHSCostService key.
            this.View.StyleManager.SetVisible("FPFPriceUnitID", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFPriceQty", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFPriceCoefficient", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFPrice1", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFTaxPurePrice", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPTaxRate", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FProxyChargeProjectID", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFSysPrice", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFMaxPrice", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFMinPrice", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFDiscountRate", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPTAXNETPRICE", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFDiscount", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFTaxAmount", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFAmount1", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFAllAmount", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFBTaxAmount", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFBAmount", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFPrice", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFAmount", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPDPurCostAmount2", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFJGF", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPFCLCB", "GetHSCostService", true);
            this.View.StyleManager.SetVisible("FPDPurCostAmount1", "GetHSCostService", true);


            // With no stock organization, the refund quantity column keeps its current visibility.
            object val = View.Model.GetValue("FStockOrgId");
            if (ObjectUtils.IsNullOrEmpty(val))
            {
                return;
            }
            // Id is read from the organization object; the emptiness check above keeps this from
            // running on a null value.
            var stockOrgid = Convert.ToInt64((val as DynamicObject)["Id"]);
            // The parameter is read for the stock organization. Convert.ToBoolean turns a null
            // value into false, which hides FThirdPlatformRefundQty.
            bool isShow = Convert.ToBoolean(SystemParameterServiceHelper.GetParamter(this.Context, stockOrgid, 0, "PUR_SystemParameter", "FAutoPurchaseToShXsdd", 0));
            this.View.StyleManager.SetVisible("FThirdPlatformRefundQty", "", isShow);

        }

        /// <summary>
        /// 关联单据字段是否可以看见
        /// </summary>
        private void SetThildMallColumnsVisible()
        {
            // This is the same FAutoPurchaseToShXsdd parameter as in SetCostVisible, but it is
            // read for the purchase organization rather than the stock organization, with false as
            // its default.
            var commonService = ServiceFactory.GetLocalService<ICommonService>();
            object val = View.Model.GetValue("FPurchaseOrgId");
            if (ObjectUtils.IsNullOrEmpty(val))
            {
                return;
            }
            var purchaseOrgId = Convert.ToInt64(((DynamicObject)val)["Id"]);
            var autoCreateSO = commonService.GetSystemProfile(this.Context, purchaseOrgId, "PUR_SystemParameter", "FAutoPurchaseToShXsdd", false).ToString();
            // The value is compared as text, case-insensitively, with "true". Anything else hides
            // the four third mall columns, while a true value leaves their visibility as it is.
            if (!StringUtils.EqualsIgnoreCase(autoCreateSO, "true"))
            {
                View.GetControl("FThirdMallBillNo").Visible = false;
                View.GetControl("FThirdMallDate").Visible = false;
                View.GetControl("FThirdMallBillStatus").Visible = false;
                View.GetControl("FThirdMallRemarks").Visible = false;
            }
        }

    }

    /// <summary>
    /// 退货单列表插件
    /// </summary>
    [Description("门店采购退货单列表插件")]
    public class ReturnedPurchaseBillList : AbstractListPlugIn
    {
        /// <summary>
        /// 过滤参数创建前显示
        /// </summary>
        /// <param name="e"></param>
        public override void PrepareFilterParameter(FilterArgs e)
        {
            // Titles change only when ListType is 1; other list types keep their default title.
            if (this.ListView.OpenParameter.ListType == 1)
            {
                var parentFormKey = this.View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.OpenParameter.GetCustomParameter("CASEKey").ToString();
                // Here the list's own key must be ZBTHDLB or the parent's key must be ZBTHD, the
                // reverse of the bill plug-in's check. A missing key counts as an empty string.
                if (parentFormKey == "ZBTHDLB" || (View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "ZBTHD")
                {
                    ListView.SetFormTitle(new LocaleValue(ResManager.LoadKDString("门店采购退货单列表", "016061000001050", SubSystemType.DE, new object[0])));
                    ListView.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("门店采购退货单列表", "016061000001050", SubSystemType.DE, new object[0])));
                }
                else
                {
                    // An own key of CGTLDLB or a parent key of CGTLD gives the purchase return
                    // list title. With neither match, the title is left unchanged.
                    if (parentFormKey == "CGTLDLB" || (View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "CGTLD")
                    {
                        ListView.SetFormTitle(new LocaleValue(ResManager.LoadKDString("采购退料单列表", "016061000001051", SubSystemType.DE, new object[0])));
                        ListView.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("采购退料单列表", "016061000001051", SubSystemType.DE, new object[0])));
                    }
                }
            }
            base.PrepareFilterParameter(e);
        }
    }
}
