/*
 * Runs the in-stock bill editor in either a store purchase mode or the ordinary mode. OnInitialize
 * sets the private flag isPurDirect from the "CASEKey" custom parameters of the bill and of its
 * parent form. AfterBindData and AfterBarItemClick then use that flag to swap the toolbar items
 * tbCallList and tbCDCallList and to set the window titles. BeforeF7Select and
 * BeforeSetItemValueByNumber use it to narrow supplier lookups with a supplier-classification
 * filter. The IsWGZB property reads the bill type number on its own and, when it is "BZWGZBD",
 * skips the third-party mall column check. Private helpers load organisation, bill type or base
 * data records through BusinessDataServiceHelper for a given entity row.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.EntityElement;
using IxbeNo.SCM.Stock.Business.PlugIn;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.SqlBuilder;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.BD.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Metadata.FieldElement;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.SCM.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Bill;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 入库单/外购直拨单单据插件
    /// </summary>
    [Description("入库单/外购直拨单单据插件")]
    public class PurDirectlyAllocatedEdit : InStockEdit
    {
        /// <summary>
        /// Written by IsWGZB's getter on every read and by its setter; the getter works its answer
        /// out from FBillType and does not read this field back.
        /// </summary>
        private bool _IsWGZB;
        /// <summary>
        /// Store purchase mode flag; it is set only in OnInitialize and stays false unless a
        /// matching CASEKey is found there. It controls toolbar items, titles and supplier filters.
        /// </summary>
        private bool isPurDirect;
        /// <summary>
        ///是否外购直拨（根据单据类型编码判断）
        /// </summary>
        public bool IsWGZB
        {
            // Recomputed on each read from the current FBillType value: a null bill type gives
            // false, a bill type numbered "BZWGZBD" gives true, and any other number gives false.
            get
            {

                DynamicObject aaa = this.View.Model.GetValue("FBillType") as DynamicObject;
                if (aaa == null) { return false; }

                if (Equals(aaa["Number"], "BZWGZBD"))
                {
                    _IsWGZB = true;
                    return true;
                }
                else
                {
                    _IsWGZB = false;
                    return false;
                }
            }
            // Stores the value in _IsWGZB only; because the getter recomputes, setting it does not
            // change what IsWGZB returns.
            set
            {
                _IsWGZB = value;
            }
        }
        /// <summary>
        /// 界面初始化
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            // When a parent page exists, the mode is on if the bill's own CASEKey is "WGZBD" or
            // the parent form's CASEKey is "WGZBDLB". Without a parent page, only the bill's own
            // "WGZBD" counts.
            if (!string.IsNullOrWhiteSpace(this.View.OpenParameter.ParentPageId))
            {
                if ((this.View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "WGZBD"
                || (this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "WGZBDLB")
                {
                    isPurDirect = true;
                }
                else
                {
                    // The flag is forced to false only when the open parameter has no default bill
                    // type; with a default bill type set, the flag keeps whatever value it already
                    // has. The cast assumes the open parameter is a BillOpenParameter.
                    if (((BillOpenParameter)e.Paramter).DefaultBillTypeId == null)
                    {
                        isPurDirect = false;
                    }
                }
            }
            else
            {
                if ((this.View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "WGZBD")
                {
                    isPurDirect = true;
                }
                else
                {
                    if (((BillOpenParameter)e.Paramter).DefaultBillTypeId == null)
                    {
                        isPurDirect = false;
                    }
                }
            }
            // The base runs after the flag is decided, so isPurDirect is settled before any later
            // event reads it.
            base.OnInitialize(e);
        }
        /// <summary>
        /// 数据绑定完成
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // The base binding runs first so the custom changes below override anything it sets.
            base.AfterBindData(e);
            //设置同步到三方商城的分录列是否可以访问
            this.SetThildMallColumnsVisible();
            //判断是否单据是否新增
            if (this.View.OpenParameter.Status.ToString() == "ADDNEW")
            {
                // Only for a new bill (status checked as the text "ADDNEW") does this fire the
                // field update logic of FStockDeptId, with row index -1.
                this.View.InvokeFieldUpdateService("FStockDeptId", -1);
            }
            // Store purchase mode shows tbCDCallList instead of tbCallList and titles the window
            // as a new or modified store purchase bill, depending on the open status.
            if (isPurDirect)
            {
                this.View.GetMainBarItem("tbCallList").Visible = false;
                this.View.GetMainBarItem("tbCDCallList").Visible = true;
                LocaleValue title;
                LocaleValue innerTitle;
                //判断单据是修改还是新增
                if (this.View.OpenParameter.Status == Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW)
                {
                    title = new LocaleValue(ResManager.LoadKDString("门店采购入库单 - 新增", "016061000001033", SubSystemType.SCM));
                    innerTitle = new LocaleValue(ResManager.LoadKDString("门店采购入库单", "016061000001034", SubSystemType.SCM));
                }
                else
                {
                    title = new LocaleValue(ResManager.LoadKDString("门店采购入库单 - 修改", "016061000001035", SubSystemType.SCM));
                    innerTitle = new LocaleValue(ResManager.LoadKDString("门店采购入库单", "016061000001034", SubSystemType.SCM));
                }
                this.View.SetFormTitle(title);
                this.View.SetInnerTitle(innerTitle);

            }
            else
            {
                // Ordinary mode makes the reverse toolbar choice and leaves the titles to the
                // base.
                this.View.GetMainBarItem("tbCallList").Visible = true;
                this.View.GetMainBarItem("tbCDCallList").Visible = false;
            }
        }
        /// <summary>
        /// F7选择事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // Only in store purchase mode, only for the supplier field, and only when
            // FBusinessType equals "ZB" is the "CG" classification filter added. An existing
            // filter such as "A=1" becomes "A=1 AND " followed by that filter, and an empty filter
            // becomes the new clause alone.
            string filter = null;
            if (isPurDirect)
            {
                switch (e.FieldKey.ToUpperInvariant())
                {
                    //供应商编码
                    case "FSUPPLIERID":
                        if (Equals(this.View.Model.GetValue("FBusinessType"), "ZB"))
                        {
                            var bb = IxbeNo.Core.SCM.Common.GetSupplyClassifyFilter("CG");
                            filter = bb;
                            if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                            {
                                e.ListFilterParameter.Filter += filter;
                            }
                            else
                            {
                                e.ListFilterParameter.Filter = e.ListFilterParameter.Filter + " AND " + filter;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            // The base F7 handling runs in every case, after any filter has been added.
            base.BeforeF7Select(e);
        }

        /// <summary>
        /// Nothing at all happens here unless ParentPageId is non-null, and that includes the base
        /// call. The check is a plain null test, unlike the empty-or-blank test in OnInitialize.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            if (this.View.OpenParameter.ParentPageId != null)
            {
                if (isPurDirect)
                {
                    string filter = null;
                    switch (e.BaseDataFieldKey.ToUpperInvariant())
                    {
                        //供应商编码
                        case "FSUPPLIERID":
                            {
                                // Business type "ZB" is swapped for "CG" before the filter is
                                // built; any other type is used as it stands, so "CG" stays "CG".
                                string businessType = this.View.Model.GetValue("FBusinessType").ToString();
                                //此处要特殊处理，直流业务供应商只取当前组织的外购供应商数据
                                businessType = string.Equals(businessType, "ZB") ? "CG" : businessType;
                                var bb = IxbeNo.Core.SCM.Common.GetSupplyClassifyFilter(businessType);
                                filter = bb;
                                if (string.IsNullOrEmpty(e.Filter))
                                {
                                    e.Filter += filter;
                                }
                                else
                                {
                                    e.Filter = e.Filter + " AND " + filter;
                                }
                                // Returning here means the base handler is skipped for the
                                // supplier field in store purchase mode; other fields fall through
                                // to the base.
                                return;
                            }
                        default:
                            break;
                    }
                }
                base.BeforeSetItemValueByNumber(e);
            }

        }
        /// <summary>
        /// 菜单点击
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            // The base click handling runs first. New and copy-new clicks then set the "new" store
            // purchase title, while save and split-save clicks set the "modify" title only when
            // the bill was opened in EDIT status.
            base.AfterBarItemClick(e);
            //修改菜单
            switch (e.BarItemKey.ToUpper())
            {
                case "TBNEW":
                case "TBSNEW":
                    if (isPurDirect)
                    {
                        LocaleValue title;
                        LocaleValue innerTitle;

                        title = new LocaleValue(ResManager.LoadKDString("门店采购入库单 - 新增", "016061000001033", SubSystemType.SCM));
                        innerTitle = new LocaleValue(ResManager.LoadKDString("门店采购入库单", "016061000001034", SubSystemType.SCM));

                        this.View.SetFormTitle(title);
                        this.View.SetInnerTitle(innerTitle);
                    }
                    break;
                case "TBSAVE":
                case "TBSPLITSAVE":
                    if (isPurDirect)
                    {
                        if (this.View.OpenParameter.Status == Kingdee.BOS.Core.Metadata.OperationStatus.EDIT)
                        {
                            LocaleValue title;
                            LocaleValue innerTitle;

                            title = new LocaleValue(ResManager.LoadKDString("门店采购入库单 - 修改", "016061000001035", SubSystemType.SCM));
                            innerTitle = new LocaleValue(ResManager.LoadKDString("门店采购入库单", "016061000001034", SubSystemType.SCM));

                            this.View.SetFormTitle(title);
                            this.View.SetInnerTitle(innerTitle);
                        }
                    }
                    break;
                default:
                    break;
            }
            // After every toolbar click, whatever the key, the two call-list items are set again
            // from the flag so they always match the mode.
            this.View.GetMainBarItem("tbCallList").Visible = !isPurDirect;
            this.View.GetMainBarItem("tbCDCallList").Visible = isPurDirect;

        }
        /// <summary>
        /// 获取对应的组织形态
        /// </summary>
        /// <param name="key"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private string GetOrgForm(string key, int row)
        {
            // Finds the organisation field by key, builds that row's query parameter with a filter
            // on the field's id, loads the matching records, and returns OrgFormID from the first
            // one.
            OrgField orgFieldOnc = this.View.BusinessInfo.GetField(key) as OrgField;
            DynamicObject dObjOrgEntity = this.Model.GetEntityDataObject(orgFieldOnc.Entity, row);
            QueryBuilderParemeter paremeter = orgFieldOnc.BuildQueryParemeter(this.Model, dObjOrgEntity);
            paremeter.FilterClauseWihtKey = orgFieldOnc
                .Controller.BuildCoreFilterWithId(new Kingdee.BOS.Core.BasedataController.Args.BuildCoreFilterWithIdArgs(this.Model, orgFieldOnc, orgFieldOnc.Id, dObjOrgEntity));
            DynamicObject[] samples = BusinessDataServiceHelper.Load(this.Context, orgFieldOnc.RefFormDynamicObjectType, paremeter);
            DynamicObject obatFirst = samples.FirstOrDefault();
            return obatFirst["OrgFormID"] as string;
        }
        /// <summary>
        /// 根据单据编號获得对应单据类型
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="number"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private DynamicObject[] GetBillType(string fieldKey, string number, int row)
        {
            // The fieldKey argument is not used; the lookup always goes through FBillTypeID.
            // Returns null if that field is missing or has no bill type info.
            BillTypeField field = this.View.BusinessInfo.GetField("FBillTypeID") as BillTypeField;
            if (field == null || field.BillTypeInfo.Count == 0) { return null; }

            var baseDataField = field as BaseDataField;
            //获取视图中的控件对象
            ComboFieldEditor fieldEdit = this.View.GetControl<ComboFieldEditor>("FBillTypeID");

            DynamicObject dObjOrgEntity = this.Model.GetEntityDataObject(baseDataField.Entity, row);
            QueryBuilderParemeter paremeter = baseDataField.BuildQueryParemeter(this.Model, dObjOrgEntity);

            // This replaces the filter built by BuildQueryParemeter, so only in-stock bill types
            // are loaded. For number "CG" the clause becomes "FBILLFORMID = 'STK_InStock' AND
            // FNUMBER <> 'BZWGZBD'"; "WGZBD" or "ALL" keep the store purchase type in the result.
            paremeter.FilterClauseWihtKey = "FBILLFORMID = 'STK_InStock'";
            if (number != "WGZBD" && number != "ALL")
            {
                paremeter.FilterClauseWihtKey += " AND FNUMBER <> 'BZWGZBD'";
            }
            var samples = BusinessDataServiceHelper.Load(this.Context, field.BillTypeInfo[0].DynamicObjectType, paremeter);
            return samples;
        }
        /// <summary>
        /// 根据编号获取基础资料对象
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="number"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private DynamicObject GetBaseDataByByNumber(string fieldKey, string number, int row)
        {
            // Returns null if the field is not a base data field or if no record matches the
            // number. The number filter is built by the field's own controller for the given row.
            Field field = this.View.BusinessInfo.GetField(fieldKey);
            if (!(field is BaseDataField)) { return null; }

            var baseDataField = field as BaseDataField;


            DynamicObject dObjOrgEntity = this.Model.GetEntityDataObject(baseDataField.Entity, row);
            QueryBuilderParemeter paremeter = baseDataField.BuildQueryParemeter(this.Model, dObjOrgEntity);
            paremeter.FilterClauseWihtKey = baseDataField
                .Controller.BuildCoreFilterWithNumber(new Kingdee.BOS.Core.BasedataController.Args.BuildCoreFilterWithNumberArgs(this.Model, baseDataField, number, dObjOrgEntity));
            DynamicObject[] samples = BusinessDataServiceHelper.Load(this.Context, baseDataField.RefFormDynamicObjectType, paremeter);
            var firstObj = samples.FirstOrDefault();
            return firstObj;
        }
        #region 弹性域功能属性/域标签/分录功能属性/列的可见性设置
        /// <summary>
        /// 外购入库单
        /// 如果弹性域SCM参数设置-同步到三方商城参数中设置为假，则三方商城分录列不可见，否则三方商城分录列可见
        /// </summary>
        private void SetThildMallColumnsVisible()
        {
            // Bills of store purchase type, and bills with no stock organisation, keep the current
            // column visibility untouched.
            if (this.IsWGZB)
            {
                return;
            }
            ICommonService commonService = ServiceFactory.GetLocalService<ICommonService>();

            if (this.View.Model.GetValue("FStockOrgId") == null)
            {
                return;
            }

            //获取主组织ID
            long stockOrgId = Convert.ToInt64(((DynamicObject)this.View.Model.GetValue("FStockOrgId"))["Id"]);

            // Reads the stock organisation's PUR_SystemParameter setting FAutoPurchaseToShXsdd as
            // text for the comparison below.
            string isSynchronousToMall = commonService.GetSystemProfile(this.Context, stockOrgId, "PUR_SystemParameter", "FAutoPurchaseToShXsdd", false).ToString();
            // Any value other than "true", in any letter case, hides the four third-party mall
            // columns. This method never makes them visible, so when the value is "true" they keep
            // their existing visibility.
            if (!StringUtils.EqualsIgnoreCase(isSynchronousToMall, "true"))
            {
                this.View.GetControl("FThirdMallBillNo").Visible = false;
                this.View.GetControl("FThirdMallDate").Visible = false;
                this.View.GetControl("FThirdMallBillStatus").Visible = false;
                this.View.GetControl("FThirdMallRemarks").Visible = false;
            }
        }
        #endregion
    }
}
