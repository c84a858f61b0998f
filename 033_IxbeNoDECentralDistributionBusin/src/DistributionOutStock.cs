/*
 * Drives a sales outbound bill form that runs in one of two modes: distribution, when the bill
 * type is the one numbered PSCKD or one further hard-coded type id, or plain sales. PreOpenForm
 * and OnInitialize read the CASEKey custom parameter of the form or its parent to pick the layout
 * and the default bill type. AfterBindData then fixes the mode, loads the price source into
 * CDPriceSrc and fills header defaults. In distribution mode DataChanged reprices rows and
 * re-derives linked fields, and BeforeDoOperation checks prices against a lower limit on save.
 * isCopyEntryRow and rowIndexs hold cost lookups back during row copies until AfterDoOperation.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Import;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Args;
using IxbeNo.DE.Core.Enums;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 配送出库单单据插件,处理一张销售出库单能否进行配送相关功能
    /// </summary>
    [Description("配送出库单单据插件")]
    public class DistributionOutStock : AbstractCYBillPlugIn
    {
        /// <summary>
        /// BeforeDoOperation sets this when a row-copy operation starts on a PSCKD-typed bill, and
        /// AfterDoOperation clears it. While it is true, DataChanged skips repricing and records
        /// changed rows in rowIndexs instead, and BeforeUpdateValue lets tax rate edits through.
        /// </summary>
        private bool isCopyEntryRow;
        /// <summary>
        /// Starts as "A" and is replaced in AfterBindData by the FRGCDPriceSrc system parameter of
        /// the stock organization. "A" to "D" select which cost and price-list lookups GetEntryCost
        /// and GetRefCost run. "C" also narrows the trigger keys in GetEntryPrice, and "D" keeps
        /// existing prices when the price list changes.
        /// </summary>
        private string CDPriceSrc = "A";//配送价格来源
        /// <summary>
        /// Becomes true only in AfterBindData when the bill opens in sales mode, and nothing in
        /// this class sets it back to false. BeforeUpdateValue reads it to refuse switching the
        /// bill type to one hard-coded type id.
        /// </summary>
        private bool iscanCD;//能否配送
        /// <summary>
        /// Row indexes whose values changed while DataChanged was not repricing, either outside
        /// distribution mode or during a row copy. Row 0 and rows already in the list are not
        /// added. After a copy, AfterDoOperation fetches cost for each recorded row and then
        /// empties the list.
        /// </summary>
        private ArrayList rowIndexs = new ArrayList();
        /// <summary>
        /// True only when the ImportView custom parameter converts to true and the view also
        /// implements IImportView. It limits repricing in GetEntryPrice and blocks the price-list
        /// and addition-list reactions in DataChanged.
        /// </summary>
        private bool isImport;//是否是导入界面

        /// <summary>
        /// 指定单据类型的出库单在该转换操作时只保留应收单
        /// </summary>
        /// <param name="e"></param>
        public override void OnShowConvertOpForm(ShowConvertOpFormEventArgs e)
        {
            // Narrows the target bills offered by a convert operation. The filter applies only
            // when the bill's own type id equals one hard-coded id and the operation is
            // CancelFmOppTrace. It then keeps the targets whose FormID is AR_receivable, compared
            // case-insensitively.
            base.OnShowConvertOpForm(e);
            if (((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString() == "5aa7b5ad43a3df" && e.ConvertOperation == FormOperationEnum.CancelFmOppTrace)
            {
                // If Bills is not a List<ConvertBillElement>, the cast yields null. A null or
                // empty list is left as it was.
                List<ConvertBillElement> list = e.Bills as List<ConvertBillElement>;
                if (list != null && list.Count > 0)
                {
                    e.Bills = list.Where((ConvertBillElement c) => c.FormID.Equals("AR_receivable", StringComparison.OrdinalIgnoreCase)).ToList();
                }
            }
        }

        /// <summary>
        /// Chooses the form layout before the form is built. The switch is considered only for a
        /// new bill created the default way, or for any bill created by Draw whatever its status.
        /// </summary>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            if ((e.OpenParameter.Status.ToString() == "ADDNEW" && ((BillOpenParameter)e.OpenParameter).CreateFrom == CreateFrom.Default) || ((BillOpenParameter)e.OpenParameter).CreateFrom == CreateFrom.Draw)
            {
                // With a parent page, the alternate layout is used when this form's CASEKey is
                // PSCKD or the parent's CASEKey is PSCKDLB. A missing parameter is compared as an
                // empty string, so it never matches. Without a parent, only the form's own PSCKD
                // key counts.
                if (!string.IsNullOrWhiteSpace(e.OpenParameter.ParentPageId))
                {
                    if ((e.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : e.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "PSCKD"
                        || (this.GetParentFormView(e.Context, e.OpenParameter.ParentPageId).OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.GetParentFormView(e.Context, e.OpenParameter.ParentPageId).OpenParameter.GetCustomParameter("CASEKey").ToString()) == "PSCKDLB")
                    {
                        // Layout id and cached form metadata are both set from the same layout id,
                        // so the metadata the form is built from matches the chosen layout.
                        e.OpenParameter.LayoutId = "055ca915-9a10-4ada-ac44-20572fcde355";
                        e.OpenParameter.FormMetaData = FormMetaDataCache.GetCachedFormMetaData(e.Context, e.OpenParameter.FormId, "055ca915-9a10-4ada-ac44-20572fcde355");
                    }
                }
                else if ((e.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : e.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "PSCKD")
                {
                    e.OpenParameter.LayoutId = "055ca915-9a10-4ada-ac44-20572fcde355";
                    e.OpenParameter.FormMetaData = FormMetaDataCache.GetCachedFormMetaData(e.Context, e.OpenParameter.FormId, "055ca915-9a10-4ada-ac44-20572fcde355");
                }
            }
            // The base handler runs after the open parameter has been changed.
            base.PreOpenForm(e);
        }

        public override void OnInitialize(InitializeEventArgs e)
        {
            // Picks the default bill type before the model is created. With a parent page, the
            // PSCKD bill type becomes the default when this form's CASEKey is PSCKD, the parent's
            // CASEKey is PSCKDLB, or the parent form id is DE_SCMH_ApplyGoodsSum. Without a
            // parent, only this form's own PSCKD key counts.
            if (!string.IsNullOrWhiteSpace(View.OpenParameter.ParentPageId))
            {
                if ((View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : View.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "PSCKD"
                    || (View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "PSCKDLB"
                    || View.ParentFormView.BillBusinessInfo.GetForm().Id == "DE_SCMH_ApplyGoodsSum")
                {
                    // The bill type record is looked up by its number PSCKD through the
                    // FBillTypeID field, and its Id becomes the default type id.
                    DynamicObject billType = GetBaseDataByByNumber("FBillTypeID", "PSCKD", 0);
                    string billTypeId = billType["Id"] as string;
                    ((BillOpenParameter)e.Paramter).DefaultBillTypeId = billTypeId;
                }
            }
            else
            {
                if ((View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : View.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "PSCKD")
                {
                    DynamicObject billType = GetBaseDataByByNumber("FBillTypeID", "PSCKD", 0);
                    string billTypeId = billType["Id"] as string;
                    ((BillOpenParameter)e.Paramter).DefaultBillTypeId = billTypeId;
                }
            }
            // Evaluated on every initialize; GetEntryPrice and DataChanged read the result
            // afterwards.
            isImport = Convert.ToBoolean(View.OpenParameter.GetCustomParameter("ImportView")) && (View as IImportView) != null;
            base.OnInitialize(e);
        }

        public override void AfterCopyData(CopyDataEventArgs e)
        {
            base.AfterCopyData(e);

            // A copied bill takes its sum amounts from the bill totals. For example,
            // FBillAllAmount 1200 and FBillAllAmount_LC 8400 give FSumAmount 1200 and
            // FSumAmount_LC 8400. Convert.ToDecimal turns a null total into 0.
            decimal discountAmount = Convert.ToDecimal(this.Model.GetValue("FBillAllAmount"));
            this.Model.SetValue("FSumAmount", discountAmount);
            decimal discountAmount_LC = Convert.ToDecimal(this.Model.GetValue("FBillAllAmount_LC"));
            this.Model.SetValue("FSumAmount_LC", discountAmount_LC);
        }

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            // Field keys are upper-cased, so the cases match however the key is spelled in
            // metadata.
            switch (e.Key.ToUpper())
            {
                case "FBILLTYPEID":
                    // On a bill opened in sales mode (iscanCD), choosing this one hard-coded bill
                    // type id shows an error and cancels the change, so the old value stays.
                    if (e.Value.ToString() == "ee5d5daffb2b424a9fa831a46fac2d5a" && iscanCD)
                    {
                        View.ShowErrMessage(ResManager.LoadKDString("不支持在销售出库单入口新增配送出库单据类型！", "016061000001039", SubSystemType.K3CloudERP), "");
                        e.Cancel = true;
                        break;
                    }
                    break;
                case "FENTRYTAXRATE":
                    // A tax rate change is cancelled only when all of these hold: distribution
                    // mode, no row copy in progress, and the session holds canAlterRate converting
                    // to false. A session without that key allows the edit.
                    if (!isCopyEntryRow && View.OpenParameter.DefaultBillTypeId == GetBaseDataByByNumber("FBillTypeID", "PSCKD", 0)["Id"].ToString().Trim())
                    {
                        if (View.Session.ContainsKey("canAlterRate") && !Convert.ToBoolean(View.Session["canAlterRate"]))
                        {
                            e.Cancel = true;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// 界面绑定之后处理逻辑
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // Runs after data is bound and splits the form into its two modes. Everything below
            // reads the bill type value already in the model.
            base.AfterBindData(e);
            LocaleValue title;
            LocaleValue inner;
            // The PSCKD bill type is resolved by number on every bind, not cached.
            string distributionBillTypeId = GetBaseDataByByNumber("FBillTypeID", "PSCKD", 0)["Id"].ToString().Trim();
            // Distribution mode applies when the bill type is the PSCKD type or one further
            // hard-coded type id. Any other type falls to sales mode.
            if (((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString() == distributionBillTypeId ||
                ((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString() == "5aa7b5ad43a3df")
            {
                // Setting DefaultBillTypeId to the PSCKD id makes the checks that compare
                // DefaultBillTypeId treat both distribution types alike. Those are DataChanged,
                // BeforeUpdateValue and GetRefCost. BeforeDoOperation and the toolbar handlers
                // compare the bill's own type instead.
                View.OpenParameter.DefaultBillTypeId = distributionBillTypeId;
                DynamicObject stockDy = (DynamicObject)this.View.Model.GetValue("FStockOrgId");

                // Without a stock organization, the error is shown and the method returns before
                // titles, toolbar buttons and route data are set.
                if (stockDy == null)
                {
                    this.View.ShowErrMessage("配送组织不可为空！");
                    return;
                }
                long stockId = Convert.ToInt64(stockDy["id"]);
                // The price source is read from the DE_SCMS_SystemParameter settings of the stock
                // organization. The current CDPriceSrc value is the fallback.
                CDPriceSrc = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemParamValue<string>(Context, stockId, "DE_SCMS_SystemParameter"
                    , "FRGCDPriceSrc", CDPriceSrc);

                // Copied bills keep their copied header values. For any other creation path,
                // defaults are filled only for a new bill. SetDistributionData, run at the end for
                // new bills, needs FCDOrgId, which SetDefaultOper writes. The two price lists need
                // both the stock and the receiving organization.
                switch (View.OpenParameter.CreateFrom)
                {
                    case CreateFrom.CopyAndAddNew:
                    case CreateFrom.Copy:
                        break;
                    default:
                        if (View.OpenParameter.Status == OperationStatus.ADDNEW)
                        {
                            SetCustmorByRecOrgId();
                            SetSupplierByOwnerId();
                            SetRecSettleOrgIdByFRecOrgId();
                            SetDefaultOper();
                            SetDefaultPriceList();
                            SetDefaultAddtionList();
                        }
                        break;
                }
                // Runs on every bind in distribution mode, after SetCustmorByRecOrgId. A nonzero
                // customer found through the member therefore replaces the one derived from the
                // receiving organization.
                SetCustomerByMemberId();
                //配送出库单，显示按钮：调出查询
                if (View.OpenParameter.Status == OperationStatus.ADDNEW)
                {
                    // Only the modify titles are built with the user's locale id. The new-bill and
                    // inner titles use the single-argument constructor.
                    title = new LocaleValue(ResManager.LoadKDString("配送出库单 - 新增", "016061000001025", SubSystemType.K3CloudERP));
                }
                else
                {
                    title = new LocaleValue(ResManager.LoadKDString("配送出库单 - 修改", "016061000001029", SubSystemType.K3CloudERP), Context.UserLocale.LCID);
                }
                inner = new LocaleValue(ResManager.LoadKDString("配送出库单", "016061000001026", SubSystemType.K3CloudERP));
                // Distribution mode shows tbCDCallList instead of tbCallList and locks the bill
                // type field.
                View.GetMainBarItem("tbCallList").Visible = false;
                View.GetMainBarItem("tbCDCallList").Visible = true;
                View.GetControl("FBillTypeID").Enabled = false;
            }
            else
            {
                //销售出库单，隐藏按钮：调出查询
                if (View.OpenParameter.Status == OperationStatus.ADDNEW)
                {
                    title = new LocaleValue(ResManager.LoadKDString("销售出库单 - 新增", "016061000001027", SubSystemType.K3CloudERP));
                }
                else
                {
                    title = new LocaleValue(ResManager.LoadKDString("销售出库单 - 修改", "016061000001030", SubSystemType.K3CloudERP), Context.UserLocale.LCID);
                }
                inner = new LocaleValue(ResManager.LoadKDString("销售出库单", "016061000001028", SubSystemType.K3CloudERP));
                // Marks the bill as opened in sales mode, so BeforeUpdateValue can refuse the
                // hard-coded bill type id.
                iscanCD = true;
                View.GetMainBarItem("tbCallList").Visible = true;
                View.GetMainBarItem("tbCDCallList").Visible = false;
            }
            this.View.SetFormTitle(title);
            this.View.SetInnerTitle(inner);

            // Route and vehicle data are filled for every new bill in both modes.
            // SetDistributionData clears them when no organization pair, route or vehicle is
            // found.
            if (View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                SetDistributionData();
            }
        }

        /// <summary>
        /// 由收货组织【FRecOrgId】带配送中心/客户【FCustomerID】
        /// </summary>
        private void SetCustmorByRecOrgId()
        {
            // Needs both the stock and the receiving organization. If either is missing,
            // FCustomerID is left untouched.
            DynamicObject dySetOrg = (DynamicObject)this.View.Model.GetValue("FStockOrgId");
            if (dySetOrg != null)
            {
                long lStockOrgID = Convert.ToInt64(dySetOrg["id"]);
                DynamicObject dyRecOrg = (DynamicObject)this.View.Model.GetValue("FRecOrgId");
                if (dyRecOrg != null)
                {
                    long recId = Convert.ToInt64(dyRecOrg["id"]);
                    // The customer is looked up from the receiving organization and the stock
                    // organization, in that order, and is written without checking for zero.
                    long lCustId = DEConvertServiceHelper.GetCustmorByOrgId(base.Context, recId, lStockOrgID);
                    this.View.Model.SetValue("FCustomerID", lCustId);
                }
            }
        }

        /// <summary>
        /// 由会员ID(FGuestID)带客户(FCustomerID)
        /// </summary>
        private void SetCustomerByMemberId()
        {
            // Nothing changes when there is no member or GetCustomerID returns 0, so an existing
            // customer is kept.
            DynamicObject dyGuest = (DynamicObject)this.View.Model.GetValue("FGuestID");
            if (dyGuest != null)
            {
                long lGuestId = Convert.ToInt64(dyGuest["id"]);
                long lCustomerId = GetCustomerID(Context, lGuestId);
                if (lCustomerId != 0)
                {
                    this.View.Model.SetValue("FCustomerID", lCustomerId);
                }
            }
        }

        /// <summary>
        /// 根据会员ID获取客户ID
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="guestId"></param>
        /// <returns></returns>
        private long GetCustomerID(Context ctx, long guestId)
        {
            // Reads the customer bound to a member from T_CRM_GUEST. 0 is the fallback value
            // passed to ExecuteScalar, and SetCustomerByMemberId treats it as no customer.
            string sql = string.Format(@"select FBDCUSTOMERID from T_CRM_GUEST where FID = {0} ", guestId);
            return DBUtils.ExecuteScalar<long>(ctx, sql, 0);
        }

        /// <summary>
        /// 由配送组织带供应商/发出供应商
        /// </summary>
        private void SetSupplierByOwnerId()
        {
            // The stock organization is passed as both arguments to GetSupplierByOrgId, and the
            // result goes to the header field FCarrierID. The overload with an owner id passes the
            // row owner first instead.
            DynamicObject dyStock = (DynamicObject)this.View.Model.GetValue("FStockOrgId");
            if (dyStock != null)
            {
                long lStockOrgID = Convert.ToInt64(dyStock["id"]);
                long lSupplierId = DEConvertServiceHelper.GetSupplierByOrgId(base.Context, lStockOrgID, lStockOrgID);
                this.View.Model.SetValue("FCarrierID", lSupplierId);
            }
        }

        /// <summary>
        /// 【收货结算组织】按关联组织关系取值
        /// </summary>
        private void SetRecSettleOrgIdByFRecOrgId()
        {
            // Needs a receiving organization and an organization business relation configured on
            // the FRecSettleOrgId field. Otherwise the settle organization keeps its value.
            DynamicObject dyRecOrg = (DynamicObject)this.View.Model.GetValue("FRecOrgId");
            if (dyRecOrg == null)
            {
                return;
            }
            long recId = Convert.ToInt64(dyRecOrg["id"]);
            OrgField field = this.View.BusinessInfo.GetField("FRecSettleOrgId") as OrgField;
            if (field.OrgBizRel == null)
            {
                return;
            }
            long lRecSettleOrgId = DEConvertServiceHelper.GetOrgBizRelation(Context, field.OrgBizRel, recId);
            // -1 means the relation yields no organization, so the receiving organization itself
            // becomes the settle organization. For example, receiving org 100001 with no related
            // org gives FRecSettleOrgId 100001.
            if (lRecSettleOrgId == -1)
            {
                lRecSettleOrgId = recId;
            }
            this.View.Model.SetValue("FRecSettleOrgId", lRecSettleOrgId);
        }

        /// <summary>
        /// 获取发出供应商
        /// </summary>
        private void SetSupplierByOwnerId(long lOwnerID, int row)
        {
            // Row-level variant that DataChanged calls when FOWNERID changes on a row. It writes
            // the supplier for that owner and stock organization into FEOwnerSupplierId, then maps
            // the owner to FOwnerOrgId through the field's business relation. Without a stock
            // organization it changes nothing.
            DynamicObject dyStock = (DynamicObject)this.View.Model.GetValue("FStockOrgId");
            if (dyStock != null)
            {
                long lStockOrgID = Convert.ToInt64(dyStock["id"]);
                long lSupplierId = DEConvertServiceHelper.GetSupplierByOrgId(base.Context, lOwnerID, lStockOrgID);
                this.View.Model.SetValue("FEOwnerSupplierId", lSupplierId, row);

                //【货主】按关联组织关系取值
                OrgField field = this.View.BusinessInfo.GetField("FOwnerOrgId") as OrgField;
                // Without a relation on FOwnerOrgId, the method stops after the supplier is
                // written and leaves the owner organization as it was.
                if (field.OrgBizRel == null)
                {
                    return;
                }
                long lOwnerOrgId = DEConvertServiceHelper.GetOrgBizRelation(Context, field.OrgBizRel, lOwnerID);
                if (lOwnerOrgId == -1)
                {
                    // -1 falls back to the owner id itself, the same rule as
                    // SetRecSettleOrgIdByFRecOrgId.
                    lOwnerOrgId = lOwnerID;
                }
                this.View.Model.SetValue("FOwnerOrgId", lOwnerOrgId, row);
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            // Distribution reactions run only when no row copy is in progress and
            // DefaultBillTypeId is the PSCKD id, which AfterBindData sets for both distribution
            // types. Each call resolves the PSCKD type with a query.
            if (!isCopyEntryRow && View.OpenParameter.DefaultBillTypeId == GetBaseDataByByNumber("FBillTypeID", "PSCKD", 0)["Id"].ToString().Trim())
            {
                // A settled bill (see unNeedGetPrice) skips repricing. GetEntryPrice runs on every
                // field change and itself decides whether the key and the quantity call for a new
                // price.
                if (!unNeedGetPrice())
                {
                    GetEntryPrice(e);
                }
                switch (e.Field.Key.ToUpper())
                {
                    case "FCDPRICELISTID":
                        // A new price list clears every row's price unless the source is D, then
                        // fetches cost and price for all rows. Row copies, imports and settled
                        // bills skip this.
                        if (!isCopyEntryRow && !isImport && !unNeedGetPrice())
                        {
                            if (CDPriceSrc != "D")
                            {
                                Clearprice();
                            }
                            GetRefCost();
                        }
                        break;

                    case "FCDADDTIONLISTID":
                        // A new addition price list recomputes addition rate and price for all
                        // rows, except during import or on a settled bill.
                        if (isImport || unNeedGetPrice())
                        {
                            break;
                        }
                        GetAddtion();
                        break;

                    case "FSTOCKORGID":
                        // SetDefaultOper resets the stocker and copies the stock organization into
                        // FCDOrgId.
                        SetDefaultOper();
                        break;

                    case "FRECORGID":
                        // A new receiving organization re-derives, in this order: the customer,
                        // both default price lists, and the route and vehicle data.
                        SetCustmorByRecOrgId();
                        SetDefaultPriceList();
                        SetDefaultAddtionList();
                        SetDistributionData();
                        break;

                    case "FCDORGID":
                        SetDistributionData();
                        break;

                    case "FOWNERID":
                        // e.NewValue carries the new owner id, and e.Row the row it belongs to.
                        SetSupplierByOwnerId(Convert.ToInt64(e.NewValue), e.Row);
                        break;

                    case "FGUESTID":
                        SetCustomerByMemberId();
                        break;
                }
            }
            else
            {
                // Outside the distribution reactions, a changed row is queued for
                // AfterDoOperation. Row 0 is never queued, and a row already in the list is not
                // added twice.
                if (e.Row != 0)
                {
                    if (!rowIndexs.Contains(e.Row))
                    {
                        rowIndexs.Add(e.Row);
                    }
                }
            }
            // The base handler runs after this plugin's reactions.
            base.DataChanged(e);
        }



        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            // This check uses the bill's own FBillTypeID, not DefaultBillTypeId. Only bills of the
            // PSCKD type get the price check, the row-copy flag and the CASEKey handling below.
            if (((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString() == GetBaseDataByByNumber("FBillTypeID", "PSCKD", 0)["Id"].ToString().Trim())
            {
                switch (e.Operation.FormOperation.Operation.ToUpper())
                {
                    case "SAVE":
                        {
                            #region 触发配送价格提醒
                            // Rows are read from the SAL_OUTSTOCKENTRY collection of the data
                            // object, using entity property names rather than field keys.
                            DynamicObjectCollection entryDyCol = this.Model.DataObject["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
                            DynamicObject[] filterEntry = null;
                            //过滤出配送价格小于限价下限的行
                            filterEntry = entryDyCol.Where(p => Convert.ToDecimal(p["Price"]) < Convert.ToDecimal(p["LimitDownPrice"])).ToArray();
                            // For example, price 8 with limit 10 is flagged, but price 10 with
                            // limit 10 is not. A row whose limit is 0 is flagged only for a
                            // negative price.
                            if (filterEntry.Length == 0)
                            {
                                //没有低于限价的条目直接返回
                                break;
                            }

                            //配送价格低于配送最低限价时的处理方式：1提醒，4阻止
                            DynamicObject dyCDOrg = (DynamicObject)this.Model.GetValue("FCDOrgId");//配送组织ID
                            // The limit handling is configured per distribution organization, so
                            // FCDOrgId is read here before the setting is looked up.
                            long lCDOrgId = Convert.ToInt64(dyCDOrg["Id"]);//配送组织ID
                            //此配置根据配送组织ID取值
                            object oValPriceSrc = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemProfile(Context, lCDOrgId, "DE_SCMS_SystemParameter", "FCboPriceControl", 2);
                            switch (oValPriceSrc.ToString().ToUpper())
                            {
                                case "1"://提醒（配送价格低于配送最低限价时提醒，确认后保存）
                                    {
                                        // Case 1 cancels the running save and asks the user. On
                                        // Yes the model is saved directly and a message shows the
                                        // bill number; on No nothing is saved. The return leaves
                                        // the handler once the question is shown.
                                        e.Cancel = true;
                                        this.View.ShowMessage(ResManager.LoadKDString("配送价格低于最低限价，是否继续保存?", "016061000000926", SubSystemType.K3CloudERP),
                                                     MessageBoxOptions.YesNo,
                                                     delegate (MessageBoxResult msgResult)
                                                     {
                                                         if (msgResult == MessageBoxResult.Yes)
                                                         {
                                                             this.View.Model.Save();
                                                             this.View.ShowMessage(string.Format(ResManager.LoadKDString("单据编号为{0}的配送出库单,保存成功！", "016061000001058", SubSystemType.K3CloudERP), this.Model.GetValue("FBillNo").ToString()));
                                                         }
                                                     }
                                                     );
                                        return;
                                    }
                                case "2":
                                    {
                                        break;
                                    }
                                case "3":
                                    {
                                        break;
                                    }
                                case "4"://阻止（配送价格低于配送最低限价时不允许保存）
                                    {
                                        // Case 4 shows an error and cancels the save, so a bill
                                        // with any row below its limit cannot be saved.
                                        this.View.ShowErrMessage(ResManager.LoadKDString("配送价格低于最低限价", "016061000000928", SubSystemType.K3CloudERP), "");
                                        e.Cancel = true;
                                        break;
                                    }
                                default:
                                    break;
                            }
                            #endregion
                            break;
                        }
                    case "COPYENTRYROW":
                    case "ASSOCIATEDCOPYENTRYROW":
                        {
                            // Raised before the copy, so DataChanged queues the copied rows
                            // instead of repricing them on each field change. AfterDoOperation
                            // clears it.
                            isCopyEntryRow = true;
                            break;
                        }
                    case "NEW":
                        {
                            // A new bill started from a PSCKD bill marks the open parameter with
                            // CASEKey PSCKD, the value PreOpenForm and OnInitialize test for.
                            this.View.OpenParameter.SetCustomParameter("CASEKey", "PSCKD");
                            break;
                        }
                }
            }
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // Runs for any bill type. After a row copy, the flag is cleared first. Cost and price
            // are then fetched for each queued row, and the queue is emptied for the next copy.
            // GetRefCost does nothing unless DefaultBillTypeId is the PSCKD id.
            switch (e.Operation.Operation.ToUpper())
            {
                case "COPYENTRYROW":
                case "ASSOCIATEDCOPYENTRYROW":
                    {
                        isCopyEntryRow = false;
                        foreach (int rowIndex in rowIndexs)
                        {
                            GetRefCost(rowIndex);
                        }
                        rowIndexs.Clear();
                        break;
                    }
            }
        }

        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            // In distribution mode, the entry toolbar's sale price query is cancelled and replaced
            // by the DE_SCMS_AllotPriceList dialog for the current row.
            if (((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString() == GetBaseDataByByNumber("FBillTypeID", "PSCKD", 0)["Id"].ToString().Trim())
            {
                switch (e.BarItemKey.ToUpper())
                {
                    case "TBQUERYSALEPRICE":
                        {
                            e.Cancel = true;
                            ShowPriceList("DE_SCMS_AllotPriceList");
                            break;
                        }
                }
            }
        }

        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);
            // After save, submit, approve or reject, the toolbar is reset for the bill's own type.
            // A PSCKD-typed bill hides tbCallList; any other bill hides tbCDCallList. Here both
            // ids are trimmed before comparison.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSAVE":
                case "TBSPLITSAVE":
                    {
                        if (((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString().Trim() == GetBaseDataByByNumber("FBillTypeID", "PSCKD", 0)["Id"].ToString().Trim())
                        {
                            this.View.GetMainBarItem("tbCallList").Visible = false;
                        }
                        else
                        {
                            // A saved bill of another type is titled as a modified sales outbound
                            // bill. The resource ids differ from the ones AfterBindData uses.
                            this.View.GetMainBarItem("tbCDCallList").Visible = false;
                            LocaleValue title = new LocaleValue(ResManager.LoadKDString("销售出库单 - 修改", "016061000001205", SubSystemType.K3CloudERP));
                            LocaleValue inner = new LocaleValue(ResManager.LoadKDString("销售出库单", "016061000001204", SubSystemType.K3CloudERP));
                            this.View.SetFormTitle(title);
                            this.View.SetInnerTitle(inner);
                        }
                        break;
                    }
                case "TBSPLITSUBMIT":
                case "TBSUBMIT":
                case "TBSPLITAPPROVE":
                case "TBAPPROVE":
                case "TBREJECT":
                    if (((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString().Trim() == GetBaseDataByByNumber("FBillTypeID", "PSCKD", 0)["Id"].ToString().Trim())
                    {
                        this.View.GetMainBarItem("tbCallList").Visible = false;
                    }
                    else
                    {
                        this.View.GetMainBarItem("tbCDCallList").Visible = false;
                    }
                    break;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Restricts the lookup lists of the distribution price list and addition price list
            // fields. Only the lists valid for the stock organization, the receiving organization
            // and the bill date, across all source channels, are offered.
            switch (e.FieldKey.ToUpper())
            {
                case "FCDPRICELISTID":
                case "FCDADDTIONLISTID":
                    DynamicObject recOrg = this.Model.GetValue("FRecOrgId") as DynamicObject;
                    // Both organizations are required; a missing one shows an error and cancels
                    // the lookup.
                    if (recOrg == null)
                    {
                        this.View.ShowErrMessage(ResManager.LoadKDString("请先选择收货组织！", "160000030002104", SubSystemType.K3CloudERP));
                        e.Cancel = true;
                        return;
                    }
                    long recId = Convert.ToInt64(recOrg["Id"]);
                    DateTime dtBillDate = Convert.ToDateTime(this.Model.GetValue("FDATE"));
                    if (this.Model.GetValue("FStockOrgId") == null)
                    {
                        this.View.ShowErrMessage("配送组织不可为空！");
                        e.Cancel = true;
                        return;
                    }
                    List<long> fidList = new List<long>();
                    if (e.FieldKey.ToUpper() == "FCDPRICELISTID")
                    {
                        // The price list and addition list helpers take the same arguments; only
                        // the field key decides which one is called.
                        fidList = PriceServiceHelper.GetPriceList(this.Context, Convert.ToInt64(((DynamicObject)this.Model.GetValue("FStockOrgId"))["Id"]), recId, dtBillDate, (int)OptionSourceChannel.All);
                    }
                    else
                    {
                        fidList = PriceServiceHelper.GetAddtionList(this.Context, Convert.ToInt64(((DynamicObject)this.Model.GetValue("FStockOrgId"))["Id"]), recId, dtBillDate, (int)OptionSourceChannel.All);
                    }
                    if (fidList.Count > 0)
                    {
                        // For example, ids 101 and 102 produce fid in (101,102), which is joined
                        // to any existing filter with AND.
                        string strFilter = string.Format("fid in ({0})", string.Join<long>(",", fidList));
                        e.ListFilterParameter.Filter = ObjectUtils.IsNullOrEmpty(e.ListFilterParameter.Filter) ? strFilter : e.ListFilterParameter.Filter + " AND " + strFilter;
                    }
                    else
                    {
                        // With no valid list, the filter 1 = 0 matches nothing, so the lookup
                        // shows an empty list.
                        e.ListFilterParameter.Filter = "1 = 0";
                    }
                    break;
            }
        }

        /// <summary>
        /// 设置过滤前，价目表过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            // Applies the same restriction when a price list is entered by number instead of
            // picked from the list.
            base.BeforeSetItemValueByNumber(e);
            switch (e.BaseDataFieldKey.ToUpper())
            {
                case "FCDPRICELISTID":
                case "FCDADDTIONLISTID":
                    DynamicObject recOrg = this.Model.GetValue("FRecOrgId") as DynamicObject;
                    if (recOrg == null)
                    {
                        this.View.ShowErrMessage(ResManager.LoadKDString("请先选择收货组织！", "160000030002104", SubSystemType.K3CloudERP));
                        e.Cancel = true;
                        return;
                    }
                    long recId = Convert.ToInt64(recOrg["Id"]);
                    DateTime dtBillDate = Convert.ToDateTime(this.Model.GetValue("FDATE"));
                    if (this.Model.GetValue("FStockOrgId") == null)
                    {
                        this.View.ShowErrMessage("配送组织不可为空！");
                        e.Cancel = true;
                        return;
                    }
                    List<long> fidList = new List<long>();
                    if (e.BaseDataFieldKey.ToUpper() == "FCDPRICELISTID")
                    {
                        fidList = PriceServiceHelper.GetPriceList(this.Context, Convert.ToInt64(((DynamicObject)this.Model.GetValue("FStockOrgId"))["Id"]), recId, dtBillDate, (int)OptionSourceChannel.All);
                    }
                    else
                    {
                        fidList = PriceServiceHelper.GetAddtionList(this.Context, Convert.ToInt64(((DynamicObject)this.Model.GetValue("FStockOrgId"))["Id"]), recId, dtBillDate, (int)OptionSourceChannel.All);
                    }
                    if (fidList.Count > 0)
                    {
                        string strFilter = string.Format("fid in ({0})", string.Join<long>(",", fidList));
                        // Unlike BeforeF7Select, an empty id list adds no condition here, so
                        // number entry then falls back to the field's own filter.
                        e.Filter = ObjectUtils.IsNullOrEmpty(e.Filter) ? strFilter : e.Filter + " AND " + strFilter;
                    }
                    break;
            }
        }

        /// <summary>
        /// 根据组织+门店带出相关联的配送路线及配送车辆
        /// </summary>
        private void SetDistributionData()
        {
            // Fills the route and vehicle header fields from the route configured for the
            // distribution organization. The receiving organization is matched against the route
            // entry's FSHOPID, and both route and vehicle must be valid on today's date and pass
            // the status filters in the queries.
            DynamicObject dyDistributeOrg = this.View.Model.GetValue("FCDOrgId") as DynamicObject;
            DynamicObject dyShopesOrg = this.View.Model.GetValue("FRecOrgId") as DynamicObject;
            // A missing organization, route or vehicle clears all seven fields through
            // SetDistributionDataNull, so values from an earlier organization pair do not remain.
            if (dyDistributeOrg == null || dyShopesOrg == null)
            {
                SetDistributionDataNull();
                return;
            }
            int lDistributeOrgId = Convert.ToInt32(dyDistributeOrg["Id"]);
            int lShopesId = Convert.ToInt32(dyShopesOrg["Id"]);
            // Today's date in the user's time zone, as a short date string, is compared in SQL
            // with BETWEEN. Both the valid date and the invalid date therefore count as in range.
            string strDate = TimeServiceHelper.GetUserDateTime(Context).ToShortDateString();
            //根据配送组织+门店+在有效期的条件查找配送路线
            string sql = String.Format(@"SELECT a.fid FROM t_SCMS_DistributeRouteEntity a
                      LEFT JOIN t_SCMS_DistributeRoute b ON a.FID=b.FID
                      WHERE b.FFORBIDSTATUS='A' AND b.FDOCUMENTSTATUS='C' AND b.FDistributeOrgId={0} AND a.FSHOPID={1} AND ('{2}' BETWEEN a.FVALIDDATE AND a.FINVALIDDATE)", lDistributeOrgId, lShopesId, strDate);
            DynamicObjectCollection dyRouteCollection = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (dyRouteCollection.Count() == 0)
            {
                SetDistributionDataNull();
                return;
            }
            // Only the first returned route is used.
            int rountId = Convert.ToInt32(dyRouteCollection[0]["fid"]);

            //根据配送组织+配送路线+在有效期的条件查找配送车辆
            string strCarSql = String.Format(@"SELECT a.FDistributerouteid,FPlateNumber,FDriver,FDriverPhoneNumber,FHamal,FHamalPhoneNumber,FVehicleScale FROM  t_SCMS_VehicleManageEntity a
                      LEFT JOIN t_SCMS_VehicleManage b ON a.FID=b.FID
                   WHERE b.FFORBIDSTATUS='A' AND b.FDOCUMENTSTATUS='C' AND b.FDistributeOrgId={0} AND a.FDISTRIBUTEROUTEID={1} AND ('{2}' BETWEEN b.FVALIDDATE AND b.FINVALIDDATE)", lDistributeOrgId, rountId, strDate);
            // Vehicles must belong to the same distribution organization and route. Their validity
            // comes from the vehicle header dates, not from the entry.
            DynamicObjectCollection dyCarCollection = DBUtils.ExecuteDynamicObject(this.Context, strCarSql);
            if (dyCarCollection.Count() == 0)
            {
                SetDistributionDataNull();
                return;
            }
            // All values come from the first vehicle row. Its route id equals the route found
            // above, because the query filters on it.
            this.View.Model.SetValue("FDistributeRouteId", dyCarCollection[0]["FDistributerouteid"]);
            this.View.Model.SetValue("FPlateNumber", dyCarCollection[0]["FPlateNumber"]);
            this.View.Model.SetValue("FDriver", dyCarCollection[0]["FDriver"]);
            this.View.Model.SetValue("FDriverPhoneNumber", dyCarCollection[0]["FDriverPhoneNumber"]);
            this.View.Model.SetValue("FHamal", dyCarCollection[0]["FHamal"]);
            this.View.Model.SetValue("FHamalPhoneNumber", dyCarCollection[0]["FHamalPhoneNumber"]);
            this.View.Model.SetValue("FVehicleScale", dyCarCollection[0]["FVehicleScale"]);
        }

        /// <summary>
        /// 清除配送相关数据
        /// </summary>
        private void SetDistributionDataNull()
        {
            // Clears exactly the fields SetDistributionData fills, so the two have to be changed
            // together.
            this.View.Model.SetValue("FDistributeRouteId", null);
            this.View.Model.SetValue("FPlateNumber", null);
            this.View.Model.SetValue("FDriver", null);
            this.View.Model.SetValue("FDriverPhoneNumber", null);
            this.View.Model.SetValue("FHamal", null);
            this.View.Model.SetValue("FHamalPhoneNumber", null);
            this.View.Model.SetValue("FVehicleScale", null);
        }

        private void GetEntryCost(DataChangedEventArgs e)
        {
            // Event-driven cost and price lookup for the changed row. The third argument is a
            // comma-delimited list of field keys passed with the change event; the sixth is either
            // empty or FCDPriceListId. Source A runs the lookup without the price list key, then
            // with it; B runs the same two calls in reverse order. C runs only the price-list
            // lookup with quantity, lot and auxiliary property keys, and D runs only the lookup
            // without it. Any other code does nothing.
            switch (CDPriceSrc)
            {
                case "A":
                    CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEUNITQTY,", "FSTOCKORGID", "FEntity", "Entity",
                        "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true);
                    CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FAUXPROPID,FBASEUNITQTY,", "FSTOCKORGID", "FEntity", "Entity",
                        "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true);
                    break;
                case "B":
                    CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FAUXPROPID,FBASEUNITQTY,", "FSTOCKORGID", "FEntity", "Entity",
                        "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true);
                    CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEUNITQTY,", "FSTOCKORGID", "FEntity", "Entity",
                        "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true);
                    break;
                case "C":
                    CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FBASEUNITQTY,FLOT,FAUXPROPID,", "FSTOCKORGID", "FEntity", "Entity",
                        "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true);
                    break;
                case "D":
                    CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEUNITQTY,", "FSTOCKORGID", "FEntity", "Entity",
                        "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// 【销售价格】【出库成本】取值
        /// </summary>
        /// <param name="rowIndex"></param>
        private void GetRefCost(int rowIndex = -1)
        {
            // Same source pattern as GetEntryCost, but without a change event. It works on
            // SAL_OUTSTOCKENTRY for all rows when rowIndex is -1, or for one row otherwise, and
            // only when DefaultBillTypeId is the PSCKD id. DataChanged calls it for all rows after
            // a price list change, and AfterDoOperation for each queued row.
            if (View.OpenParameter.DefaultBillTypeId == GetBaseDataByByNumber("FBillTypeID", "PSCKD", 0)["Id"].ToString().Trim())
            {
                switch (CDPriceSrc)
                {
                    case "A":
                        CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FEntity", "SAL_OUTSTOCKENTRY",
                            "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true, rowIndex);
                        CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FEntity", "SAL_OUTSTOCKENTRY", "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID",
                            "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true, rowIndex);
                        break;
                    case "B":
                        CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FEntity", "SAL_OUTSTOCKENTRY", "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID",
                            "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true, rowIndex);
                        CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FEntity", "SAL_OUTSTOCKENTRY",
                            "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true, rowIndex);
                        break;
                    case "C":
                        CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FEntity", "SAL_OUTSTOCKENTRY", "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID",
                             "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true, rowIndex);
                        break;
                    case "D":
                        CentralKitchen.Business.PlugIn.StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FEntity", "SAL_OUTSTOCKENTRY",
                            "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true, rowIndex);
                        break;
                    default:
                        break;
                }
            }
        }


        private void GetEntryPrice(DataChangedEventArgs e)
        {
            // Field keys whose change reprices a row that has a positive base quantity.
            List<string> listKey = new List<string>() { "FSTOCKID", "FOWNERID", "FSTOCKORGID", "FLOT", "FAUXPROPID" };
            // Source C drops stock and owner, leaving FSTOCKORGID, FLOT and FAUXPROPID.
            if (CDPriceSrc == "C")
            {
                listKey.Remove("FSTOCKID");
                listKey.Remove("FOWNERID");
            }
            if (isImport)
            {
                // During import only the first key is kept, so the five keys become just FSTOCKID.
                // With source C the first key would be FSTOCKORGID, but the CDPriceSrc check below
                // stops import repricing for C entirely.
                listKey.RemoveRange(1, listKey.Count - 1);
                if (listKey.Contains(e.Field.Key.ToUpper()) && CDPriceSrc != "C" && Convert.ToDecimal(this.Model.GetValue("FBASEUNITQTY", e.Row)) > 0)
                {
                    // Reached only when the stock changes on a row with positive base quantity.
                    DynamicObjectCollection entryDyCol = this.Model.DataObject["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
                    // During import, a changed row that already has a positive price is not
                    // repriced. This keeps prices that came in with the imported data.
                    if (Convert.ToDecimal(entryDyCol[e.Row]["Price"]) > 0)
                    {
                        return;
                    }
                    // The row price is zeroed, then cost and price are fetched and the addition
                    // charge is recomputed, for this row only.
                    Clearprice(e.Row);
                    GetEntryCost(e);
                    GetAddtion(e.Row);
                }
            }
            else
            {
                // Outside import, a row is repriced when its base quantity becomes positive, or
                // when a trigger key changes while its base quantity is already positive. For
                // example, quantity 0 to 5 triggers, but a lot change on a row with quantity 0
                // does not, and neither does a quantity change to 0.
                if ((e.Field.Key.ToUpper() == "FBASEUNITQTY" && Convert.ToDecimal(e.NewValue) > 0) || (listKey.Contains(e.Field.Key.ToUpper()) && Convert.ToDecimal(this.Model.GetValue("FBASEUNITQTY", e.Row)) > 0))
                {
                    Clearprice(e.Row);
                    GetEntryCost(e);
                    GetAddtion(e.Row);
                }
            }
        }


        /// <summary>
        /// 根据编码获取基础资料
        /// </summary>
        /// <param name="fieldKey">字段名</param>
        /// <param name="number">编码</param>
        /// <param name="row">行索引</param>
        /// <returns>编码对应的DynamicObject</returns>
        private DynamicObject GetBaseDataByByNumber(string fieldKey, string number, int row)
        {
            // Resolves a base data record from its number through the field's own query parameters
            // and number filter, so the lookup follows the same rules as typing the number into
            // that field. Returns null when the field is not a base data field or nothing matches;
            // otherwise returns the first match.
            Field field = this.View.BusinessInfo.GetField(fieldKey);
            if (!(field is BaseDataField))
            {
                return null;
            }
            BaseDataField entryField = field as BaseDataField;
            // The row selects the entity data object that gives the field's query its context;
            // header fields use row 0.
            DynamicObject rowData = this.Model.GetEntityDataObject(entryField.Entity, row);
            QueryBuilderParemeter para = entryField.BuildQueryParemeter(this.Model, rowData);
            para.FilterClauseWihtKey = entryField.Controller.BuildCoreFilterWithNumber(new Kingdee.BOS.Core.BasedataController.Args.BuildCoreFilterWithNumberArgs(this.Model, entryField, number, rowData));
            DynamicObject[] datas = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(this.Context, entryField.RefFormDynamicObjectType, para);
            DynamicObject data = datas.FirstOrDefault();

            return data;
        }
        /// <summary>
        /// 加载业务类型信息
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="number"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private DynamicObject[] GetBillType(string fieldKey, string number, int row)
        {
            // Loads bill type records of the SAL_OUTSTOCK form. Returns null when the field is
            // missing or has no bill type info.
            BillTypeField billTypeField = this.View.BusinessInfo.GetField("FBillTypeID") as BillTypeField;

            if (null == billTypeField || billTypeField.BillTypeInfo.Count == 0)
            {
                return null;
            }
            BaseDataField entryField = billTypeField;
            ComboFieldEditor fEditor = this.View.GetControl<ComboFieldEditor>("FBillTypeID");
            DynamicObject rowData = this.Model.GetEntityDataObject(entryField.Entity, row);
            QueryBuilderParemeter para = entryField.BuildQueryParemeter(this.Model, rowData);
            para.FilterClauseWihtKey = "FBILLFORMID = 'SAL_OUTSTOCK'";
            // Any number other than PSCKD or ALL adds FNUMBER <> 'PSCKD', which leaves the PSCKD
            // type out of the result.
            if (number != "PSCKD" && number != "ALL")
            {
                para.FilterClauseWihtKey += " AND FNUMBER <> 'PSCKD'";
            }
            DynamicObject[] datas = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(this.Context, billTypeField.BillTypeInfo[0].DynamicObjectType, para);



            return datas;


        }

        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="row"></param>
        /// <param name="value"></param>
        private void SetFieldValue(string key, int row, object value)
        {
            // Writes only when the bill's business info contains the key; otherwise the value is
            // dropped without error. GetAddtion relies on this for its rate and price fields.
            if (this.View.BillBusinessInfo.ContainsKey(key))
            {
                this.Model.SetValue(key, value, row);
            }
        }
        #region 默认经办人，销售价目表，附加费价目表
        /// <summary>
        /// 根据当前用户及库存组织带出操作员类型为库管的经办人
        /// </summary>
        private void SetDefaultOper()
        {
            //根据库存组织带出“经办人”值。
            long stockOrgId = 0;
            // The stocker is looked up for the current user in the stock organization with
            // operator type WHY, and FCDOrgId is set to the same organization. Without a stock
            // organization, both fields keep their values.
            DynamicObject stockOrg = this.View.Model.GetValue("FStockOrgId") as DynamicObject;
            if (stockOrg != null)
            {
                stockOrgId = Convert.ToInt64(stockOrg["Id"]);
            }
            if (stockOrgId > 0)
            {
                long operID = IxbeNo.SCM.ServiceHelper.CommonServiceHelper.GetUserOperatorId(this.View.Context, this.View.Context.UserId, stockOrgId, "WHY");
                this.View.Model.SetValue("FStockerID", operID);
                this.View.Model.SetValue("FCDOrgId", stockOrgId);
            }
        }

        /// <summary>
        /// 默认价目表，根据库存组织带出“配送价目表ID”值；价格应该按照【配送组织+收货组织】
        /// </summary>
        private void SetDefaultPriceList()
        {
            // Needs both organizations. The first price list from the SCM channel for the stock
            // organization, the receiving organization and the bill date becomes the default. An
            // empty result makes FirstOrDefault return 0, and 0 is written to FCDPriceListId.
            if (this.View.Model.GetValue("FStockOrgId") == null || this.View.Model.GetValue("FRecOrgId") == null)
            {
                return;
            }
            long lPriceId = 0;
            DateTime dtBillDate = Convert.ToDateTime(this.Model.GetValue("FDATE"));

            lPriceId = PriceServiceHelper.GetPriceList(this.Context, Convert.ToInt64(((DynamicObject)this.Model.GetValue("FStockOrgId"))["Id"]),
                Convert.ToInt64(((DynamicObject)this.Model.GetValue("FRecOrgId"))["Id"]), dtBillDate, (int)OptionSourceChannel.SCM).FirstOrDefault();

            this.View.Model.SetValue("FCDPriceListId", lPriceId);
        }

        /// <summary>
        /// 默认附加费价目表，根据库存组织带出“配送附加费价目表ID”值；价格应该按照【配送组织+收货组织】
        /// </summary>
        private void SetDefaultAddtionList()
        {
            if (this.View.Model.GetValue("FStockOrgId") == null || this.View.Model.GetValue("FRecOrgId") == null)
            {
                return;
            }
            long lPriceId = 0;
            DateTime dtBillDate = Convert.ToDateTime(this.Model.GetValue("FDATE"));
            // Same rule as SetDefaultPriceList, applied to the addition price list; 0 is written
            // to FCDAddtionListId when none is found.
            lPriceId = PriceServiceHelper.GetAddtionList(this.Context, Convert.ToInt64(((DynamicObject)this.Model.GetValue("FStockOrgId"))["Id"]),
                Convert.ToInt64(((DynamicObject)this.Model.GetValue("FRecOrgId"))["Id"]), dtBillDate, (int)OptionSourceChannel.SCM).FirstOrDefault();

            this.View.Model.SetValue("FCDAddtionListId", lPriceId);
        }
        #endregion  

        /// <summary>
        /// 根据附加费价目表、物料、基本单位数量、批号、辅助属性及日期取附加费率和附加费单价
        /// </summary>
        /// <param name="rowIndex"></param>
        private void GetAddtion(int rowIndex = -1)
        {
            // Builds one request for the addition service and writes rate and price back per row.
            int seq = 0;
            AddtionArgs args = new AddtionArgs();
            //获取配送出库组织  
            DynamicObject dyDeliveryOutput = (DynamicObject)this.View.Model.GetValue("FStockOrgId");
            // The request takes the stock organization and the bill date from the header.
            args.StockOrgID = Convert.ToInt32(dyDeliveryOutput["id"]);//库存组织
            args.BillDate = Convert.ToDateTime(this.Model.GetValue("FDate").ToString());
            DynamicObject priceListDy1 = (DynamicObject)this.View.Model.GetValue("FCDAddtionListId");
            // Without an addition price list, AddtionListId keeps its default in the request.
            if (priceListDy1 != null)
            {
                args.AddtionListId = Convert.ToInt32(priceListDy1["id"]);
            }
            DynamicObjectCollection entryDyCol = this.Model.DataObject["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
            
            #region 获取计算附加费所需的物料、批号、辅助属性等

            // -1 recomputes every row in one service call; any other value handles just that row.
            if (rowIndex == -1)//所有行重新计算
            {
                foreach (DynamicObject dys in entryDyCol)
                {
                    // Seq is 1-based, so Seq 3 maps to row index 2.
                    seq = Convert.ToInt32(dys["Seq"]) - 1;
                    DynamicObject matDY = (DynamicObject)this.Model.GetValue("FMaterialId", seq);
                    // Rows with no material or zero base quantity are left out of the request and
                    // keep their current addition values.
                    if (matDY == null || Convert.ToDecimal(dys["BaseUnitQty"]) == 0) continue;
                    AddtionDetailArg addArg = new AddtionDetailArg();
                    addArg.MaterialId = Convert.ToInt64(dys["MaterialId_id"]);
                    addArg.MaterialMasterId = Convert.ToInt64(matDY["msterID"]);
                    addArg.BaseQty = Convert.ToDecimal(dys["BaseUnitQty"]);//基本单位数量  
                    addArg.Row = seq;
                    object lotInfo = dys["Lot"];
                    // A lot held as a record gives its Number. Otherwise the typed lot text is
                    // used, and a missing text becomes the string 0.
                    if (lotInfo is DynamicObject && lotInfo != null)
                    {
                        DynamicObject lotInfoDy = lotInfo as DynamicObject;
                        addArg.LotNo = lotInfoDy["Number"].ToString();
                    }
                    else
                    {
                        addArg.LotNo = dys["Lot_Text"] == null ? "0" : dys["Lot_Text"].ToString();
                    }
                    //检查辅助属性是否为空
                    object objAuxPropId = dys["AuxPropId"];
                    // With no auxiliary property, the request gets id 0 and no property record.
                    if (objAuxPropId == null)
                    {
                        addArg.AuxPropId = 0;
                    }
                    else
                    {
                        DynamicObject AuxProp = objAuxPropId as DynamicObject;
                        addArg.AuxProp = AuxProp;
                        addArg.AuxPropId = Convert.ToInt64(AuxProp["Id"]);
                    }
                    args.AddtionDetailArg.Add(addArg);
                }

                // Each result carries its own row index, so values are written back by row, not by
                // list order.
                List<AddtionResult> reslist = PriceServiceHelper.GetAddtionListArray(this.View.Context, args);
                foreach (AddtionResult argRes in reslist)
                {
                    int rIndex = argRes.Row;
                    //按行赋值数据
                    SetFieldValue("FAddtionRate", rIndex, argRes.AddtionRate);
                    // The discount rate is the negated addition rate, so rate 5 gives
                    // FDiscountRate -5. The update service is then invoked on FDiscountRate so the
                    // fields that depend on it are recomputed.
                    SetFieldValue("FDiscountRate", rIndex, 0 - argRes.AddtionRate);
                    SetFieldValue("FAddtionPrice", rIndex, argRes.AddtionPrice);
                    this.View.InvokeFieldUpdateService("FDiscountRate", rIndex);
                }
            }
            else
            {
                AddtionDetailArg addArg = new AddtionDetailArg();
                // Single-row path: the same request is built for rowIndex only. A row without
                // material or with zero base quantity returns before any service call.
                DynamicObject dys = entryDyCol[rowIndex];
                addArg.MaterialId = Convert.ToInt64(dys["MaterialId_id"]);
                DynamicObject matDY = (DynamicObject)this.Model.GetValue("FMaterialId", rowIndex);
                if (matDY == null || Convert.ToDecimal(dys["BaseUnitQty"]) == 0) return;
                addArg.MaterialMasterId = Convert.ToInt64(matDY["msterID"]);
                addArg.BaseQty = Convert.ToDecimal(dys["BaseUnitQty"]);//基本单位数量  
                addArg.Row = rowIndex;
                object lotInfo = dys["Lot"];

                if (lotInfo is DynamicObject && lotInfo!=null)
                {
                    DynamicObject lotInfoDy = lotInfo as DynamicObject;
                    addArg.LotNo = lotInfoDy["Number"].ToString();
                }
                else
                {
                    addArg.LotNo = dys["Lot_Text"] == null ? "0" : dys["Lot_Text"].ToString();
                }
                

                //检查辅助属性是否为空
                object objAuxPropId = dys["AuxPropId"];
                if (objAuxPropId == null)
                {
                    addArg.AuxPropId = 0;
                }
                else
                {
                    DynamicObject AuxProp = objAuxPropId as DynamicObject;
                    addArg.AuxProp = AuxProp;
                    addArg.AuxPropId = Convert.ToInt64(AuxProp["Id"]);
                }

                args.AddtionDetailArg.Add(addArg);
                List<AddtionResult> reslist = PriceServiceHelper.GetAddtionListArray(this.View.Context, args);
                foreach (AddtionResult argRes in reslist)
                {
                    int rIndex = argRes.Row;
                    //按行赋值数据
                    SetFieldValue("FAddtionRate", rIndex, argRes.AddtionRate);
                    SetFieldValue("FDiscountRate", rIndex, 0 - argRes.AddtionRate);
                    SetFieldValue("FAddtionPrice", rIndex, argRes.AddtionPrice);
                    this.View.InvokeFieldUpdateService("FDiscountRate", rIndex);
                }
            }
            #endregion
        }

        #region 价目表查询
        /// <summary>
        /// 打开动态表单
        /// </summary>
        /// <param name="formID"></param>
        private void ShowPriceList(string formID)
        {
            int row;
            long materialid, stockOrgId, customerid;
            string dtBillDate;
            DynamicObject materialDy;
            DynamicFormShowParameter para = new DynamicFormShowParameter();
            //不允许多行选择
            para.MultiSelect = false;
            // The dialog opens as a child of this page, with single selection.
            para.ParentPageId = this.View.PageId;
            para.FormId = formID;
            //获取当前行，设置参数物料
            if (this.Model.TryGetEntryCurrentRow("FEntity", out materialDy, out row))
            {
                // Parameters come from the current FEntity row: material master id, distribution
                // organization, receiving organization and bill date. Ids equal to 0 and an empty
                // date are not passed. Without a current row, the dialog opens with no custom
                // parameters.
                if (materialDy["MaterialId"] != null)
                {
                    materialid = Convert.ToInt32((materialDy["MaterialId"] as DynamicObject)["msterID"]);
                }
                else
                {
                    materialid = 0;
                }
                //配送组织
                stockOrgId = Convert.ToInt32((this.Model.GetValue("FCDOrgId") as DynamicObject)["Id"]);
                //收货组织
                customerid = Convert.ToInt32((this.Model.GetValue("FRecOrgId") as DynamicObject)["Id"]);
                //单据日期
                dtBillDate = this.Model.GetValue("FDate").ToString();


                if (materialid != 0)
                {
                    para.CustomParams.Add("MaterialMasterID", materialid.ToString());
                }
                if (customerid != 0)
                {
                    para.CustomParams.Add("ReqOrgID", customerid.ToString());
                }
                if (stockOrgId != 0)
                {
                    para.CustomParams.Add("DistributionOrgId", stockOrgId.ToString());
                }
                if (dtBillDate != "")
                {
                    para.CustomParams.Add("ApplicationDate", dtBillDate);
                }
            }
            // AfterShowLock is passed as the callback that receives the dialog result.
            this.View.ShowForm(para, new Action<FormResult>(this.AfterShowLock));
        }

        protected void AfterShowLock(FormResult result)
        {
        }
        #endregion
        /// <summary>
        /// 清除销售价格
        /// </summary>
        private void Clearprice(int row = -1)
        {
            // The tax-included flag decides which price is zeroed: FTAXPRICE when prices include
            // tax, FPrice otherwise. row -1 covers every FEntity row. Each zeroed cell is
            // refreshed on screen, and its update service is invoked so dependent amounts
            // recompute. For example, three tax-included rows get FTAXPRICE 0 on rows 0, 1 and 2.
            bool blIncludedTax = Convert.ToBoolean(this.Model.GetValue("FIsIncludedTax"));
            if (row == -1)
            {
                int rowCount = this.Model.GetEntryRowCount("FEntity");
                if (!blIncludedTax)
                {
                    for (int i = 0; i < rowCount; i++)
                    {
                        this.Model.SetValue("FPrice", 0, i);
                        this.View.UpdateView("FPrice", i);
                        this.View.InvokeFieldUpdateService("FPrice", i);
                    }
                    return;
                }
                for (int i = 0; i < rowCount; i++)
                {
                    this.Model.SetValue("FTAXPRICE", 0, i);
                    this.View.UpdateView("FTAXPRICE", i);
                    this.View.InvokeFieldUpdateService("FTAXPRICE", i);
                }
                return;
            }
            if (!blIncludedTax)
            {
                this.Model.SetValue("FPrice", 0, row);
                this.View.UpdateView("FPrice", row);
                this.View.InvokeFieldUpdateService("FPrice", row);
            }
            else
            {
                this.Model.SetValue("FTAXPRICE", 0, row);
                this.View.UpdateView("FTAXPRICE", row);
                this.View.InvokeFieldUpdateService("FTAXPRICE", row);
            }
        }

        /// <summary>
        /// 配送单已结清时不触发取价取成本
        /// </summary>
        /// <returns></returns>
        private bool unNeedGetPrice()
        {
            // A null status counts as not settled; only a value converting to 1 stops repricing.
            object value = this.Model.GetValue("FPayStatus");
            return value != null && Convert.ToInt16(value) == 1;
        }
    }
}
