/*
 * Drives the store goods-request bill's edit form by reacting to form events. It checks Web API
 * Save and BatchSave requests against the organization's permission, and keeps currency, exchange
 * rate, unit prices and the per-row over-delivery ceiling in step with edits, copies and pushes.
 * It caches one default price list per dispatch organization in PriceIdList, which several field
 * changes clear and SetDefaultPriceList rebuilds before GetPrice can price rows. It opens an
 * order-template list; the callback maps the chosen template materials to the application
 * organization and appends them as new rows. FormIDKey carries the template form ID from
 * ShowGoodTempletList to GetGoodTempleList.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity.Organizations;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.Core.SCM;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Common.BusinessEntity.WebApi;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.Args;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.Core.SCM.Args;
using IxbeNo.SCM.Business;
using Newtonsoft.Json;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 门店要货-订单编辑
    /// </summary>
    [HotUpdate]
    public class AskGoodsEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// 订货模板
        /// </summary>
        private const string SCM_OrderTemplet = "JALMEREN_SCM_OrderTemplet";

        /// <summary>
        /// 分配组织_价目表ID
        /// </summary>
        Dictionary<long, long> PriceIdList;

        /// <summary>
        /// 参数受控发货倍数
        /// </summary>
        private bool para_ControlDeliveryRate;

        /// <summary>
        ///  数据创建
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateModelData(EventArgs e)
        {
            // Defaults run only for a brand-new bill; opening an existing bill keeps its stored
            // values.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                // A copied bill already carries currency and exchange type from its source, so
                // only bills not created by copy get them reset from the application organization.
                if (this.View.OpenParameter.CreateFrom != CreateFrom.Copy)
                {
                    // SetDefault fills the local currency and exchange type for the application
                    // organization, then derives the exchange rate from them.
                    SetDefault();
                }

                // The delivery-control flag comes from the application organization's system
                // parameter, so it is reapplied for every new bill, copies included.
                SetDefaultDeliveryControlByParameter();
            }
        }

        /// <summary>
        /// 界面初始化
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {
            // PriceIdList must exist before any DataChanged handler reads or clears it, so it is
            // created here on form initialization.
            base.OnInitialize(e);

            //实例化价跟ID List
            this.PriceIdList = new Dictionary<long, long>();
        }

        /// <summary>
        /// WebApi保存之前
        /// </summary>
        /// <param name="e"></param>
        public override void OnBeforeWebApiOperation(AfterWebApiOperationArgs e)
        {
            // The checks below run only for Web API calls; form users pass through untouched.
            base.OnBeforeWebApiOperation(e);

            #region 订单编辑接口
            //WebApi校验
            if (this.Context.ClientType == ClientType.WebApi)
            {
                // Save carries one bill in Model, while BatchSave carries a list, so the two
                // operations deserialize different shapes.
                if (e.WebContext.FormOperation.Operation.Equals("Save", StringComparison.OrdinalIgnoreCase))
                {
                    #region 逻辑代码
                    // isPermitted fills this message by reference when it refuses, and the message
                    // becomes the exception text.
                    string errMessage = string.Empty;
                    //获取数据
                    if (e.WebContext.RequestDTO == null)
                    {
                        return;
                    }
                    // RequestDTO is turned back into a JSON string and parsed into the save
                    // envelope, so only the fields declared on ApplyGoolsData are read.
                    var model = JsonConvert.DeserializeObject<WebApiSaveData<ApplyGoolsData>>(Convert.ToString(e.WebContext.RequestDTO));

                    // An empty or unparseable body skips the permission check and leaves the
                    // request to the standard save.
                    if (model == null || model.Model == null)
                    {
                        return;
                    }
                    // The organization is taken from the existing bill when FID is set, otherwise
                    // from the application organization number, and 0 when neither is given.
                    int orgId = GetOrgId(this.Context, model.Model);
                    // A refusal throws KDException, which stops the Web API save before any data
                    // is written.
                    if (!ApiAuthenticationServiceHelper.isPermitted(this.Context, "cloudOrderGoods", orgId, ref errMessage))
                    {
                        throw new KDException(string.Empty, errMessage);
                    }
                    #endregion
                }

                // BatchSave checks each bill in turn, using the same organization rule as Save.
                if (e.WebContext.FormOperation.Operation.Equals("BatchSave", StringComparison.OrdinalIgnoreCase))
                {
                    #region 逻辑代码
                    string errMessage = string.Empty;
                    //获取数据
                    if (e.WebContext.RequestDTO == null)
                    {
                        return;
                    }
                    // The Model here is a list, one entry per bill in the batch.
                    var model = JsonConvert.DeserializeObject<WebApiSaveData<List<ApplyGoolsData>>>(Convert.ToString(e.WebContext.RequestDTO));

                    if (model == null || model.Model == null)
                    {
                        return;
                    }

                    // The first refused bill throws, so the whole batch is rejected even if
                    // earlier bills were permitted.
                    foreach (var m in model.Model)
                    {
                        // Each bill is resolved separately, so one batch may span several
                        // organizations.
                        int orgId = GetOrgId(this.Context, m);
                        if (!ApiAuthenticationServiceHelper.isPermitted(this.Context, "cloudOrderGoods", orgId, ref errMessage))
                        {
                            throw new KDException(string.Empty, errMessage);
                        }
                    }
                    #endregion
                }
            }
            #endregion
        }

        /// <summary>
        /// 获取组织
        /// </summary>
        /// <param name="context"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private int GetOrgId(Context context, ApplyGoolsData model)
        {
            // Stays 0 when the request has neither a bill ID nor an organization number, and 0 is
            // what the permission check then receives.
            var orgId = 0;
            #region 订单编辑接口
            // An existing bill's stored organization takes precedence over whatever organization
            // the request body names.
            if (model.FID > 0)
            {
                // The bill ID is looked up in the goods-request form to find the organization that
                // owns it.
                orgId = ApiAuthenticationServiceHelper.GetOrgIdByBillId(this.Context, model.FID, "DE_SCMS_ApplyGools");
            }
            else if (model.FApplicationOrgId != null && !string.IsNullOrWhiteSpace(model.FApplicationOrgId.FNumber))
            {
                // A new bill has no ID yet, so its organization is resolved from the application
                // organization number.
                orgId = ApiAuthenticationServiceHelper.GetOrgIdByNumber(this.Context, model.FApplicationOrgId.FNumber);
            }
            #endregion
            // Example: FID 0 and FApplicationOrgId.FNumber "100" returns that organization's ID;
            // FID 0 and no number returns 0.
            return orgId;
        }

        /// <summary>
        /// 单据数据改变
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // Field keys are upper-cased so the cases match whatever casing the metadata uses.
            switch (e.Field.Key.ToUpper())
            {
                case "FCURRENCYID":
                case "FCURRENCYIDBASE":
                case "FEXCHANGETYPEID":
                    SetExchangeRate();
                    break;

                // A new application organization changes the local currency and may change every
                // price list, so defaults are reset and the price-list cache is emptied; GetPrice
                // then does nothing until the cache is rebuilt.
                case "FAPPLICATIONORGID":
                    SetDefault();
                    PriceIdList.Clear();
                    break;

                // Cached price lists are dropped when the exchange rate changes, and are looked up
                // again on the next rebuild.
                case "FEXCHANGERATE":
                    PriceIdList.Clear();
                    break;

                // Only the changed row is handled: its dispatch organization's price list is
                // cached if missing, the row is repriced, and its purchase and produce flags are
                // refreshed for the new organization.
                case "FDISPATCHORGIDDETAIL":
                    SetDefaultPriceList(e.Row);
                    GetPrice(e.Row);
                    SetMaterialProperty(e.Row);
                    break;

                // The application date drives the exchange-rate date and the price-list validity
                // date, so the rate is reread, the whole cache is rebuilt and every row is
                // repriced.
                case "FAPPDATE":
                    SetExchangeRate();
                    SetDefaultPriceList();
                    GetPrice();
                    break;

                // Either quantity change reprices the row, because the price request sends the
                // base quantity, and recomputes the delivery ceiling from the over-delivery
                // percentage.
                case "FAPPROVEQTY":
                case "FBASEUNITQTY":
                    {
                        GetPrice(e.Row);
                        SetDeliveryMaxQty(e);//按超发系数自动计算可发货上限
                    }
                    break;

                // A new material needs fresh purchase and produce flags and a default supplier
                // taken from the material's purchase data.
                case "FMATERIALID":
                    SetMaterialProperty(e.Row);
                    SetDefSupplierID(e.Row);
                    break;

                // The total outbound fee is spread over all rows by their delivery units, so
                // changing either value reprices every row's delivery-fee price.
                case "FOUTSTOCKFEE":
                case "FDELIVERFEEUNITQTY":
                    {
                        //重新计算配送费价格
                        CalculateDeliverFee();
                    }
                    break;

                // Prices may differ by auxiliary property, so only the changed row is requested
                // again.
                case "FAUXPROPID":
                    GetPrice(e.Row);
                    break;
            }
            // The base handler runs after the custom logic, so field values set above are already
            // in place when it runs.
            base.DataChanged(e);
        }

        /// <summary>
        /// 打开下游单据前
        /// </summary>
        /// <param name="e"></param>
        public override void OnShowConvertOpForm(ShowConvertOpFormEventArgs e)
        {
            // The push target list is edited in place; whatever remains in e.Bills after this
            // method is what the user can choose from.
            base.OnShowConvertOpForm(e);
            var convertOperation = e.ConvertOperation;
            // Only the push operation is adjusted; other conversion operations keep the standard
            // target list.
            if (e.ConvertOperation == FormOperationEnum.Push)
            {
                // The estimate target is removed from the list; when it is not there,
                // FirstOrDefault returns null and Remove leaves the list unchanged.
                List<ConvertBillElement> bills = e.Bills as List<ConvertBillElement>;
                //把评估单干掉
                ConvertBillElement estimateBill = bills.Where(c => c.FormID == "DE_CD_EstimateGoods").FirstOrDefault();
                bills.Remove(estimateBill);
                //门店自采 采购订单改名
                ConvertBillElement purBill = bills.Where(c => c.FormID == "PUR_PurchaseOrder").FirstOrDefault();
                // The purchase order target stays available but is shown under the store
                // self-purchase order name.
                if (purBill != null)
                {
                    purBill.Name = new LocaleValue("门店自采订单");
                }
            }
            // The remaining targets are reordered by the fixed ranking in SortConvertOpForm.
            SortConvertOpForm(e);
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // Arrival dates and the ordering-time lock apply only to new bills; existing bills
            // skip to the push and copy handling below.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                //计算交货日期
                if (this.View.OpenParameter.CreateFrom != CreateFrom.Default)
                {
                    // For bills created by copy or push, each row's arrival date is the
                    // application date plus the row's lead time in days.
                    DynamicObjectCollection dycEntrys = ((DynamicFormModel)this.View.Model).DataObject["FEntity"] as DynamicObjectCollection;
                    // Seq is 1-based while GetValue takes a 0-based row index, hence Seq - 1; for
                    // example, application date 1st with lead time 3 gives an arrival date of the
                    // 4th.
                    foreach (DynamicObject entry in dycEntrys)
                    {
                        ((DynamicFormModel)this.View.Model).SetValue("FArrivalDate", Convert.ToDateTime(((DynamicFormModel)this.View.Model).GetValue("FAppDate", Convert.ToInt32(entry["Seq"]) - 1)).AddDays(Convert.ToDouble(((DynamicFormModel)this.View.Model).GetValue("FLeadTime", Convert.ToInt32(entry["Seq"]) - 1))), Convert.ToInt32(entry["Seq"]) - 1);
                    }
                }

                #region 门店订货时间控制
                //获取是否开启限制门店登录订单中心时间参数
                ICommonService iService = ServiceFactory.GetLocalService<ICommonService>();
                // The switch is read for the current organization, not the application
                // organization, and its value is compared as the text "true".
                string ifControlLogin = iService.GetSystemProfile(Context, Context.CurrentOrganizationInfo.ID, "JALMEREN_PSLX_SystemParameter", "F_JALMEREN_MdyhCb", false).ToString();
                // With the switch off, the entry grid keeps its default enabled state and no
                // schedule is checked.
                if (StringUtils.EqualsIgnoreCase(ifControlLogin, "true"))
                {
                    // CheckMddhTimeControl returns true when today has no ordering schedule record
                    // for the organization, which locks the entry grid and shows the error.
                    if (CheckMddhTimeControl())
                    {
                        this.View.ShowErrMessage("未到订货时间，不可订货!");
                        this.View.GetControl("FEntity").Enabled = false;
                    }
                    else
                    {
                        this.View.GetControl("FEntity").Enabled = true;
                    }
                }
                #endregion
            }
            // Copied and pushed bills get their delivery-control flag reapplied after data
            // binding.
            PushAndSelBillAfterBinderDataDo();
            // 获取当前用户对应的会员id
            ((DynamicFormModel)this.View.Model).SetValue("FGuestID", GetGuestID(this.Context, this.Context.UserId));
        }

        /// <summary>
        /// 工具条按钮单击事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            // Button keys are upper-cased so the comparison does not depend on metadata casing.
            base.AfterEntryBarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                // Opens the allotment price list lookup, passing the current row's material,
                // organizations and date.
                case "TBSEARCHPRICE"://查询价格
                    {
                        ShowCover("DE_SCMS_AllotPriceList");
                    }
                    break;
                // Shows the online payment records whose source is this bill.
                case "TBONLINEPAYINFO":
                    {
                        ShowOnlinePayInfo();
                    }
                    break;
            }
        }

        /// <summary>
        /// F7选择前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // Only the material picker is filtered; every other F7 field keeps its standard
            // filter.
            base.BeforeF7Select(e);
            // The field key is upper-cased before matching, as in DataChanged.
            switch (e.FieldKey.ToUpper())
            {
                // Which material flag is filtered on depends on the bill type's ID string.
                case "FMATERIALID":
                    {
                        //门店要货编辑界面筛选物料数据区分统配和直配
                        if (((DynamicObject)((DynamicFormModel)this.View.Model).GetValue("FBillTypeID"))["Id"] == null)
                        {
                            Logger.Error("门店要货申请单-物料输入", "单据类型ID值为空");
                            break;
                        }

                        // Two bill type IDs restrict the picker to materials with FIsUnificationCD
                        // set; one other ID restricts it to FIsDirectCD; any other type leaves the
                        // filter unchanged.
                        if (((DynamicObject)((DynamicFormModel)this.View.Model).GetValue("FBillTypeID"))["Id"].ToString() == "449ade0d2ff84843bf9b9ddbcfe9cd19" || ((DynamicObject)((DynamicFormModel)this.View.Model).GetValue("FBillTypeID"))["Id"].ToString() == "4b5371f410ee4b44bcbaa0d9462e18c1")
                        {
                            e.ListFilterParameter.Filter = " FIsUnificationCD = '1' ";
                        }
                        else if (((DynamicObject)((DynamicFormModel)this.View.Model).GetValue("FBillTypeID"))["Id"].ToString() == "6e0fe09c395545bb8f94a1c5a03fd3f9")
                        {
                            e.ListFilterParameter.Filter = " FIsDirectCD = '1' ";
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 点击保存按钮
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // Rows with a zero base quantity are removed after the base handler and before the
            // data is saved.
            base.BeforeSave(e);

            // DeleteNullEntry removes every row whose FBaseUnitQty is 0, including rows that still
            // have a material.
            DeleteNullEntry();
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCopyData(CopyDataEventArgs e)
        {
            // After a copy, the delivery flag and the per-row delivery ceilings are rebuilt from
            // current parameters and material limits instead of keeping the copied values.
            base.AfterCopyData(e);

            // The copied bill's flag is replaced by the application organization's current
            // parameter.
            SetDefaultDeliveryControlByParameter();

            // The copied rows are read from the event's data object to collect their materials.
            DynamicObjectCollection dycEntrys = e.DataObject["FEntity"] as DynamicObjectCollection;
            long orgID = Convert.ToInt64((((DynamicFormModel)this.View.Model).GetValue("FApplicationOrgId") as DynamicObject)["Id"]);

            // The limit service takes organization-to-material lists; here a single entry maps the
            // application organization to the distinct material IDs of the copied rows.
            Dictionary<long, List<long>> dicParam = new Dictionary<long, List<long>>();
            // Distinct keeps a material that appears on several rows from being requested more
            // than once.
            dicParam.Add(orgID, dycEntrys.Select(s => CommonExpand.GetDynamicValue<long>(s, "MaterialId_Id")).Distinct().ToList());

            // 根据物料获取对应的物料限制信息 1）取对应的超发系数  2）根据超发系数去更新可发数量
            DynamicObjectCollection dycMaterialLimitQty = DistributionServiceHelper.GetMaterialLimitQty(this.Context, dicParam);

            ((DynamicFormModel)this.View.Model).BeginIniti();
            // i holds the row count and j walks the rows; BeginIniti before the loop and EndIniti
            // after it keep the SetValue calls from raising DataChanged, so the views are
            // refreshed by hand afterwards.
            for (int i = ((DynamicFormModel)this.View.Model).GetEntryRowCount("FEntity"), j = 0; j < i; j++)
            {
                // Rows without a material keep their copied ceiling values.
                object obj = ((DynamicFormModel)this.View.Model).GetValue("FMATERIALID", j);
                if (obj != null)
                {
                    //100分位 除法
                    long materialID = Convert.ToInt64((obj as DynamicObject)["Id"]);
                    // Both the request quantity and the base quantity are raised by the same
                    // percentage.
                    var rationQtyP = Convert.ToDecimal(((DynamicFormModel)this.View.Model).GetValue("FApproveQty", j));
                    var rationBaseQty = Convert.ToDecimal(((DynamicFormModel)this.View.Model).GetValue("FBaseUnitQty", j));
                    // FOUTSTOCKLMTH is the over-delivery percentage returned for this material by
                    // the limit query.
                    var outStockLmtH = CommonExpand.GetDynamicValue<decimal>(dycMaterialLimitQty.Where(p => CommonExpand.GetDynamicValue<long>(p, "materiaId") == materialID).First(), "FOUTSTOCKLMTH");
                    // The percentage is divided by 100; for example, an approve quantity of 20
                    // with a limit of 10 gives 20 × 1.1 = 22.
                    var deliveryMaxQtyP = rationQtyP * (1 + (outStockLmtH) / 100);
                    var deliveryMaxQtyBase = rationBaseQty * (1 + (outStockLmtH) / 100);

                    ((DynamicFormModel)this.View.Model).SetValue("FDeliveryMaxQty", deliveryMaxQtyP, j);
                    ((DynamicFormModel)this.View.Model).SetValue("FBaseDeliveryMaxQty", deliveryMaxQtyBase, j);
                }
            }
            ((DynamicFormModel)this.View.Model).EndIniti();

            //手动更新可发上限（标准应用服务端事件DataChanged不会进去）
            this.View.UpdateView("FDeliveryMaxQty");

            //手动更新配送费单价（标准应用服务端事件DataChanged不会进去）
            this.View.UpdateView("FPDDeliveryMaxQty");

            //手动更新订单总金额（标准应用服务端事件DataChanged不会进去）
            Decimal allAmount = Convert.ToDecimal(this.Model.GetValue("FBillAllAmount"));
            // FSumAmount is copied from FBillAllAmount because DataChanged does not run for the
            // copied values.
            this.Model.SetValue("FSumAmount", allAmount);

            //手动更新本位币订单总金额（标准应用服务端事件DataChanged不会进去）
            Decimal allAmount_LC = Convert.ToDecimal(this.Model.GetValue("FBillAllAmount_LC"));
            // The local-currency total follows the same pattern as the total above.
            this.Model.SetValue("FSumAmount_LC", allAmount_LC);
        }

        /// <summary>
        /// 复制分录行后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCopyRow(AfterCopyRowEventArgs e)
        {
            // Only rows of FEntity that have a material are recalculated on the new row.
            base.AfterCopyRow(e);

            // The material is read from the source row e.Row, while the recalculation writes to
            // the copied row e.NewRow.
            if (e.EntityKey.ToUpperInvariant() == "FENTITY" && ((DynamicFormModel)this.View.Model).GetValue("FMaterialId", e.Row) != null)
            {
                //重新计算可发数量及上限
                SetRowDeliveryMaxQty(e.NewRow);
                //重新监测物料是否禁用或者未分配
                SetMaterialProperty(e.NewRow);
            }
        }

        #region 私有方法
        /// <summary>
        /// 删除指定行
        /// </summary>
        private void DeleteNullEntry()
        {
            // Rows are walked from the last to the first so that deleting a row does not shift the
            // indexes still to be visited.
            int count = ((DynamicFormModel)this.View.Model).GetEntryRowCount("FEntity");
            for (int i = count - 1; i >= 0; i--)
            {
                // An empty or missing base quantity converts to 0, so such rows are deleted as
                // well.
                decimal baseUnitqty = Convert.ToDecimal(((DynamicFormModel)this.View.Model).GetValue("FBaseUnitQty", i));
                if (baseUnitqty == 0)
                {
                    ((DynamicFormModel)this.View.Model).DeleteEntryRow("FEntity", i);
                }
            }
        }

        /// <summary>
        /// Returns the member ID linked to the user, or 0 when no link row exists.
        /// </summary>
        private int GetGuestID(Context ctx, long userId)
        {
            // Looks up the member ID linked to the user in T_CRM_MemberAndUser.
            string sql = $@"select FMEMBERID from T_CRM_MemberAndUser where FUSERID = {userId} ";
            // ExecuteScalar returns the supplied default 0 when the query yields no value.
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0);
        }

        /// <summary>
        /// 检查门店要货时间控制
        /// </summary>
        /// <returns></returns>
        private bool CheckMddhTimeControl()
        {
            // Result true means ordering is not allowed today.
            bool result = false;
            // The date is the user's local date in short date text, compared with fdate for the
            // current organization.
            string strQuery = $@"select count(*) from T_CD_OrderScheduling where forgid={this.Context.CurrentOrganizationInfo.ID} and fdate='{TimeServiceHelper.GetUserDateTime(this.Context).ToShortDateString()}'";
            int count = DBUtils.ExecuteScalar<int>(this.Context, strQuery, 0);
            // Having no schedule row for today is the case that blocks ordering; one or more rows
            // allow it.
            if (count == 0)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 设置默认值
        /// </summary>
        private void SetDefault()
        {
            //获取本位币
            GetLocalCurrencyArgs args = new GetLocalCurrencyArgs("1", "FApplicationOrgId", "FExchangeTypeId", "FCurrencyIdBase", "FCurrencyId", "", "");
            // The arguments name the bill's organization, exchange-type and currency fields, so
            // the helper writes the local currency into both currency fields along with the
            // default exchange type.
            SCMCommon.SetDefCurrencyAndExchangeType(this, args);

            // The rate is recomputed at once so it matches the currencies just set.
            SetExchangeRate();
        }

        /// <summary>
        /// 获得交货日期时间差
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private TimeSpan GetArrivalDateTimeSpan(int row)
        {
            // Returns arrival date minus suggested purchase date for the row; a negative span
            // means arrival falls before the suggested purchase date.
            DateTime arrivalDate = Convert.ToDateTime(((DynamicFormModel)this.View.Model).GetValue("FArrivalDate", row));
            DateTime suggestPurDate = Convert.ToDateTime(((DynamicFormModel)this.View.Model).GetValue("FSuggestPurDate", row));
            return arrivalDate - suggestPurDate;
        }

        /// <summary>
        /// 设置汇率
        /// </summary>
        private void SetExchangeRate()
        {
            // All three currency and type references are needed; if any is empty the rate is left
            // as it is.
            DynamicObject currencyBase = (DynamicObject)((DynamicFormModel)this.View.Model).GetValue("FCurrencyIdBase");
            DynamicObject exchageType = (DynamicObject)((DynamicFormModel)this.View.Model).GetValue("FExchangeTypeId");
            DynamicObject currency = (DynamicObject)((DynamicFormModel)this.View.Model).GetValue("FCurrencyId");

            if (currencyBase == null || exchageType == null || currency == null)
            {
                return;
            }

            long exchangeBaseCurrencyID = Convert.ToInt64(currencyBase["Id"]);
            int exchangeTypeID = Convert.ToInt32(exchageType["Id"]);
            long currencyID = Convert.ToInt64(currency["Id"]);
            // The application date is used as both the start and end of the rate lookup.
            DateTime appDate = (DateTime)((DynamicFormModel)this.View.Model).GetValue("FAppDate");

            // Identical base and bill currencies always give a rate of 1, and no lookup is made.
            if (exchangeBaseCurrencyID == currencyID)
            {
                this.View.Model.SetValue("FExchangeRate", 1);
            }
            else
            {
                //获得汇率及小数位
                KeyValuePair<decimal, int> exchangeRateAndDecimal = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, currencyID, exchangeBaseCurrencyID, exchangeTypeID, appDate, appDate);
                // The looked-up rate is stored, and the rate editor's decimal places are set from
                // the scale returned with it.
                this.View.Model.SetValue("FExchangeRate", exchangeRateAndDecimal.Key);
                //小数位转换
                this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale = Convert.ToInt16(exchangeRateAndDecimal.Value);
            }
        }

        /// <summary>
        /// 显示协同查价
        /// </summary>
        /// <param name="formID"></param>
        private void ShowCover(string formID)
        {
            // 打开动态表单元数据ID
            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            // The lookup form is opened as a child of this page and allows only one selection.
            parameter.MultiSelect = false;
            //设置当前表单超始页面id
            parameter.ParentPageId = this.View.PageId;
            parameter.FormId = formID;

            int rowIndex;
            DynamicObject curRowInfo;
            // Parameters are added only when the entry grid has a current row; otherwise the form
            // opens with none.
            if (this.Model.TryGetEntryCurrentRow("FEntity", out curRowInfo, out rowIndex))
            {
                long masterId;
                if (curRowInfo["MaterialId"] != null)
                {
                    // The material's master ID is read, so prices can be matched across
                    // organizations sharing the same master material.
                    masterId = Convert.ToInt32(((DynamicObject)curRowInfo["MaterialId"])["msterID"]);
                }
                else
                {
                    masterId = 0;
                }
                // The application organization ID is read straight from the data object; the
                // distribution organization and date come from the model.
                long reqOrgId = Convert.ToInt32((this.Model.DataObject["ApplicationOrgId"] as DynamicObject)["Id"]);
                long distributionOrgId = Convert.ToInt32(this.Model.GetValue("FDispatchOrgId_id"));
                string date = this.Model.GetValue("FAppDate").ToString();
                // Each parameter is passed only when it has a value, so the lookup form sees
                // missing keys rather than zeros or empty text.
                if (masterId != 0)
                {
                    parameter.CustomParams.Add("MaterialMasterID", masterId.ToString());
                }
                if (reqOrgId != 0)
                {
                    parameter.CustomParams.Add("ReqOrgID", reqOrgId.ToString());
                }
                if (distributionOrgId != 0)
                {
                    parameter.CustomParams.Add("DistributionOrgId", distributionOrgId.ToString());
                }
                if (date != "")
                {
                    parameter.CustomParams.Add("ApplicationDate", date);
                }
            }

            // AfterShowLock is an empty callback, so the lookup's result is not used.
            this.View.ShowForm(parameter, AfterShowLock);
        }

        /// <summary>
        /// 显示锁定控制
        /// </summary>
        /// <param name="result"></param>
        protected void AfterShowLock(FormResult result)
        {
        }

        /// <summary>
        /// 设置字段值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="row">指行索引</param>
        /// <param name="value"></param>
        private void SetFieldValue(string key, int row, object value)
        {
            // Keys that the bill's metadata does not contain are skipped without any error.
            if (this.View.BillBusinessInfo.ContainsKey(key))
                ((DynamicFormModel)this.View.Model).SetValue(key, value,row);
        }

        /// <summary>
        /// 设置默认价目表
        /// </summary>
        private void SetDefaultPriceList(int rowIndex = -1)
        {
            // Fills PriceIdList with each dispatch organization's default price list; with
            // rowIndex -1 every row is scanned, otherwise only that row.
            long defPriceListId;
            //获取单据体数据集合
            DynamicObjectCollection rows = ((DynamicFormModel)this.View.Model).DataObject["FEntity"] as DynamicObjectCollection;
            //申请日期
            DateTime dtAppDate = Convert.ToDateTime(((DynamicFormModel)this.View.Model).GetValue("FAppDate"));
            // The all-rows pass clears the cache first, so lists no longer valid for the current
            // date or organization are dropped.
            if (rowIndex == -1)
            {
                // A full rebuild starts from an empty cache.
                this.PriceIdList.Clear();
                foreach (DynamicObject Row in rows)
                {
                    // Rows with no dispatch organization, or a bill with no application
                    // organization, add nothing to the cache.
                    if (Row["FDispatchOrgIdDetail"] != null && ((DynamicFormModel)this.View.Model).GetValue("FApplicationOrgId") != null)
                    {
                        long dispatchOrgId = Convert.ToInt64(Row["FDispatchOrgIdDetail_Id"]);
                        // Each dispatch organization is looked up once; rows sharing one
                        // organization reuse the first result.
                        if (!this.PriceIdList.ContainsKey(dispatchOrgId))
                        {
                            // The first list returned for this dispatch organization, application
                            // organization and date is taken; FirstOrDefault gives 0 when none
                            // exist.
                            defPriceListId = PriceServiceHelper.GetPriceList(this.Context, dispatchOrgId, Convert.ToInt64((((DynamicFormModel)this.View.Model).GetValue("FApplicationOrgId") as DynamicObject)["Id"]), dtAppDate, 1).FirstOrDefault();
                            // A 0 result is not cached, so that organization's rows count as
                            // having no price list and GetPrice zeroes them.
                            if (defPriceListId > 0)
                            {
                                this.PriceIdList.Add(dispatchOrgId, defPriceListId);
                            }
                        }
                    }
                }
            }
            else
            {
                // Single-row mode adds to the existing cache and never clears it.
                DynamicObject currRow = rows[rowIndex];
                if (currRow["FDispatchOrgIdDetail"] != null && ((DynamicFormModel)this.View.Model).GetValue("FApplicationOrgId") != null)
                {
                    long dispatchOrgId = Convert.ToInt64(currRow["FDispatchOrgIdDetail_Id"]);
                    // An organization already in the cache keeps its cached list, even if the date
                    // has since changed.
                    if (!this.PriceIdList.ContainsKey(dispatchOrgId))
                    {
                        defPriceListId = PriceServiceHelper.GetPriceList(this.Context, dispatchOrgId, Convert.ToInt64((((DynamicFormModel)this.View.Model).GetValue("FApplicationOrgId") as DynamicObject)["Id"]), dtAppDate, 1).FirstOrDefault();
                        if (defPriceListId > 0)
                        {
                            this.PriceIdList.Add(dispatchOrgId, defPriceListId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取价格
        /// </summary>
        private void GetPrice(int rowIndex = -1)
        {
            // With an empty cache nothing is priced or zeroed, and every row keeps its current
            // prices.
            if (this.PriceIdList.Count == 0)
                return;
            // row converts the 1-based Seq to the 0-based index used by the model.
            int row = 0;

            //价格包
            PriceArgs priceArgs = new PriceArgs();

            //获取单据体数据集合
            DynamicObjectCollection rows = ((DynamicFormModel)this.View.Model).DataObject["FEntity"] as DynamicObjectCollection;

            //获取价格
            priceArgs.BillDate = Convert.ToDateTime(((DynamicFormModel)this.View.Model).GetValue("FAppDate").ToString());

            //是否含税
            bool isIncludedTax = Convert.ToBoolean(this.Model.GetValue("FIsIncludedTax"));

            // Without a row index every row is priced, grouped by price list.
            if (rowIndex == -1)
            {
                // One PriceArgs is built per price list and gathers all detail lines for that
                // list.
                Dictionary<long, PriceArgs> argsByList = new Dictionary<long, PriceArgs>();
                foreach (DynamicObject currRow in rows)
                {
                    row = Convert.ToInt32(currRow["Seq"]) - 1;
                    // In the all-rows pass, each row whose dispatch organization has no cached
                    // price list gets its price fields zeroed and is left out of the price request.
                    if (!this.PriceIdList.ContainsKey(Convert.ToInt64(currRow["FDispatchOrgIdDetail_Id"])))
                    {
                        SetFieldValue("FEvaluatePrice", row, 0);
                        SetFieldValue("FTaxPrice", row, 0);
                        SetFieldValue("FTaxRate", row, 0);
                        SetFieldValue("FLowLimitePrice", row, 0);
                        SetFieldValue("FDiscountRate", row, 0);
                        this.View.InvokeFieldUpdateService("FEvaluatePrice", row);
                        this.View.InvokeFieldUpdateService("FTaxPrice", row);
                        this.View.InvokeFieldUpdateService("FTaxRate", row);
                        this.View.InvokeFieldUpdateService("FLowLimitePrice", row);
                        this.View.InvokeFieldUpdateService("FDiscountRate", row);
                        continue;
                    }
                    // priceArgs serves only as scratch storage for the current row's list ID; the
                    // requests sent below are the fresh objects in argsByList.
                    priceArgs.PriceListId = this.PriceIdList[(Convert.ToInt64(currRow["FDispatchOrgIdDetail_Id"]))];
                    DynamicObject material = (DynamicObject)((DynamicFormModel)this.View.Model).GetValue("FMaterialId", row);
                    // Rows with no material or a zero quantity are not requested and keep their
                    // current prices, unlike rows whose organization has no price list.
                    if (material != null && Convert.ToDecimal(currRow["FBaseUnitQty"]) != 0 && Convert.ToDecimal(currRow["ApproveQty"]) != 0)
                    {
                        PriceDetailArg pdArg = new PriceDetailArg();
                        //价格包详细 物料
                        pdArg.MaterialId = Convert.ToInt64(currRow["MaterialId_id"]);
                        pdArg.MaterialMasterId = Convert.ToInt64(material["msterID"]);
                        DynamicObject auxpropId = null;
                        if (currRow["AuxpropId"] != null)
                        {
                            auxpropId = currRow["AuxpropId"] as DynamicObject;
                            //价格包详细 辅助属性
                            pdArg.AuxProp = auxpropId;
                            pdArg.AuxPropId = Convert.ToInt64(auxpropId["id"]);
                        }
                        //价格包详细 数量
                        pdArg.Qty = Convert.ToDecimal(currRow["FBaseUnitQty"]);
                        //价格包详细 行号
                        pdArg.Row = row;
                        // The first row for a price list creates its request object with the
                        // shared bill date.
                        if (!argsByList.ContainsKey(priceArgs.PriceListId))
                        {
                            argsByList.Add(priceArgs.PriceListId, new PriceArgs() { BillDate = priceArgs.BillDate, PriceListId = priceArgs.PriceListId });
                        }
                        argsByList[priceArgs.PriceListId].PriceDetailArg.Add(pdArg);
                    }
                }

                // Collected rows are grouped by price list, and each group is priced against its
                // own list.
                List<PriceResult> priceResult = new List<PriceResult>();
                foreach (PriceArgs listArgs in argsByList.Values)
                {
                    // The third argument is passed as true for each request, and the results of
                    // every list are joined into one list.
                    priceResult.AddRange(PriceServiceHelper.GetDispatchPriceArray(((IDynamicFormView)this.View).Context, listArgs, true));
                }

                // Each result carries the 0-based row it was requested for, which is used to write
                // the prices back.
                foreach (PriceResult result in priceResult)
                {
                    //行数
                    int iRow = result.Row;

                    //判断计价单位为空 则需要跳转到下个记录
                    if (((DynamicFormModel)this.View.Model).GetValue("FPriceUnitId", iRow) is null)
                    {
                        continue;
                    }

                    // Rate converts the result's price unit to the row's pricing unit; for
                    // example, a result price of 2 with a rate of 12 writes 24.
                    decimal rate = GetUnitRate(result, Convert.ToInt64((((DynamicFormModel)this.View.Model).GetValue("FMaterialId", iRow) as DynamicObject)["Id"]), Convert.ToInt64((((DynamicFormModel)this.View.Model).GetValue("FPriceUnitId", iRow) as DynamicObject)["Id"]));

                    //是否含税 则结果取含税单价
                    if (isIncludedTax)
                    {
                        // When the bill includes tax only the tax-inclusive price is written,
                        // otherwise only the tax-exclusive price; the tax rate, lower limit and
                        // discount are always written.
                        SetFieldValue("FTaxPrice", iRow, result.TaxPrice * rate);
                        this.View.InvokeFieldUpdateService("FTaxPrice", iRow);
                    }
                    else
                    {
                        SetFieldValue("FEvaluatePrice", iRow, result.Price * rate);
                        this.View.InvokeFieldUpdateService("FEvaluatePrice", iRow);
                    }
                    SetFieldValue("FTaxRate", iRow, result.TaxRate);
                    this.View.InvokeFieldUpdateService("FTaxRate", iRow);
                    SetFieldValue("FLowLimitePrice", iRow, result.LowerPrice * rate);
                    SetFieldValue("FDiscountRate", iRow, result.DiscountRate);
                    this.View.InvokeFieldUpdateService("FLowLimitePrice", iRow);
                    this.View.InvokeFieldUpdateService("FDiscountRate", iRow);
                }
            }
            else
            {
                // Single-row mode handles only the changed row, using the cached list of its
                // dispatch organization.
                DynamicObject currRow = rows[rowIndex];

                // A row whose organization has no cached price list has all five price fields
                // zeroed.
                if (!this.PriceIdList.ContainsKey(Convert.ToInt64(currRow["FDispatchOrgIdDetail_Id"])))
                {
                    SetFieldValue("FEvaluatePrice", rowIndex, 0);
                    SetFieldValue("FTaxPrice", rowIndex, 0);
                    SetFieldValue("FTaxRate", rowIndex, 0);
                    SetFieldValue("FLowLimitePrice", rowIndex, 0);
                    SetFieldValue("FDiscountRate", rowIndex, 0);

                    this.View.InvokeFieldUpdateService("FEvaluatePrice", rowIndex);
                    this.View.InvokeFieldUpdateService("FTaxPrice", rowIndex);
                    this.View.InvokeFieldUpdateService("FTaxRate", rowIndex);
                    this.View.InvokeFieldUpdateService("FLowLimitePrice", rowIndex);
                    this.View.InvokeFieldUpdateService("FDiscountRate", rowIndex);
                    // Nothing is requested for a row that was just zeroed.
                    return;
                }
                priceArgs.PriceListId = this.PriceIdList[Convert.ToInt64(currRow["FDispatchOrgIdDetail_Id"])];

                PriceDetailArg pdArg = new PriceDetailArg();
                //价格包详细 物料
                pdArg.MaterialId = Convert.ToInt64(currRow["MaterialId_id"]);
                DynamicObject material = (DynamicObject)((DynamicFormModel)this.View.Model).GetValue("FMaterialId", rowIndex);
                // A row without a material or with a zero quantity keeps its current prices in
                // single-row mode as well.
                if (material == null || Convert.ToDecimal(currRow["FBaseUnitQty"]) == 0 || Convert.ToDecimal(currRow["ApproveQty"]) == 0)
                {
                    return;
                }
                pdArg.MaterialMasterId = Convert.ToInt64(material["msterID"]);
                DynamicObject auxpropId = null;
                if (currRow["AuxpropId"] != null)
                {
                    auxpropId = currRow["AuxpropId"] as DynamicObject;
                    //价格包详细 辅助属性
                    pdArg.AuxProp = auxpropId;
                    pdArg.AuxPropId = Convert.ToInt64(auxpropId["id"]);
                }
                //价格包详细 数量
                pdArg.Qty = Convert.ToDecimal(currRow["FBaseUnitQty"]);
                //价格包详细 行号
                pdArg.Row = rowIndex;
                // Exactly one detail line is sent, so at most that row's result comes back.
                priceArgs.PriceDetailArg.Add(pdArg);

                // The same pricing call as the grouped pass, for the single list of this row.
                List<PriceResult> priceResult = PriceServiceHelper.GetDispatchPriceArray(((IDynamicFormView)this.View).Context, priceArgs, true);

                foreach (PriceResult result in priceResult)
                {
                    //行数
                    int iRow = result.Row;

                    //判断计价单位为空 则需要跳转到下个记录
                    if (((DynamicFormModel)this.View.Model).GetValue("FPriceUnitId", iRow) is null)
                    {
                        continue;
                    }

                    decimal rate = GetUnitRate(result, Convert.ToInt64((((DynamicFormModel)this.View.Model).GetValue("FMaterialId", iRow) as DynamicObject)["Id"]), Convert.ToInt64((((DynamicFormModel)this.View.Model).GetValue("FPriceUnitId", iRow) as DynamicObject)["Id"]));

                    //是否含税 则结果取含税单价
                    if (isIncludedTax)
                    {
                        SetFieldValue("FTaxPrice", iRow, result.TaxPrice * rate);
                        this.View.InvokeFieldUpdateService("FTaxPrice", iRow);
                    }
                    else
                    {
                        SetFieldValue("FEvaluatePrice", iRow, result.Price * rate);
                        this.View.InvokeFieldUpdateService("FEvaluatePrice", iRow);
                    }
                    SetFieldValue("FTaxRate", iRow, result.TaxRate);
                    this.View.InvokeFieldUpdateService("FTaxRate", iRow);
                    SetFieldValue("FLowLimitePrice", iRow, result.LowerPrice * rate);
                    SetFieldValue("FDiscountRate", iRow, result.DiscountRate);
                    this.View.InvokeFieldUpdateService("FLowLimitePrice", iRow);
                    this.View.InvokeFieldUpdateService("FDiscountRate", iRow);
                }
            }
        }

        /// <summary>
        /// Returns the conversion factor from the price result's unit to the row's pricing unit, 0
        /// when either unit is missing, and 1 when they are the same.
        /// </summary>
        private decimal GetUnitRate(PriceResult result, long lMATERIALID, long unitId)
        {
            decimal rate = 0;
            // A 0 rate makes every price written for that row 0.
            if (unitId == 0 || result.PriceUnit == 0)
            {
                return rate;
            }

            // Identical units need no service call.
            if (unitId == result.PriceUnit)
            {
                rate = 1;
            }
            else
            {
                //获取单位换算率
                rate = SPPickMtrlServiceHelper.GetConvertTimes(((IDynamicFormView)this.View).Context, result.PriceUnit, unitId, lMATERIALID);
            }

            return rate;
        }

        /// <summary>
        /// Copies FIsPurchase and FIsProduce for the row from the material's settings between the
        /// application organization and the row's dispatch organization.
        /// </summary>
        private void SetMaterialProperty(int rowIndex)
        {
            // Both the material and the dispatch organization are required; otherwise the row's
            // flags are left unchanged.
            if (((DynamicFormModel)this.View.Model).GetValue("FMATERIALID", rowIndex) == null || ((DynamicFormModel)this.View.Model).GetValue("FDispatchOrgIdDetail", rowIndex) == null)
            {
                return;
            }
            long orgId = Convert.ToInt64((((DynamicFormModel)this.View.Model).GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
            long dispathOrgId = Convert.ToInt64((((DynamicFormModel)this.View.Model).GetValue("FDispatchOrgIdDetail", rowIndex) as DynamicObject)["Id"]);
            List<long> lMaterialId = new List<long>();
            lMaterialId.Add(Convert.ToInt64((((DynamicFormModel)View.Model).GetValue("FMATERIALID", rowIndex) as DynamicObject)["Id"]));
            // The query is sent for a single material, and only the first returned record is used.
            DynamicObjectCollection dycResult = DistributionServiceHelper.GetMaterialProperty(this.Context, orgId, dispathOrgId, lMaterialId);
            //修改配送组织后，如果没有新配送组织和物料的关系，则不处理
            if (dycResult.Count == 0)
            {
                // No relation for this organization and material leaves the flags as they were.
                return;
            }

            ((DynamicFormModel)this.View.Model).SetValue("FIsPurchase", CommonExpand.GetDynamicValue<long>(dycResult.First(), "FIsPurchase"), rowIndex);
            ((DynamicFormModel)this.View.Model).SetValue("FIsProduce", CommonExpand.GetDynamicValue<long>(dycResult.First(), "FIsProduce"), rowIndex);
        }

        /// <summary>
        /// Sets the row's default supplier from the first entry of the material's purchase data.
        /// </summary>
        private void SetDefSupplierID(int rowIndex)
        {
            if (((DynamicFormModel)this.View.Model).GetValue("FMATERIALID", rowIndex) != null)
            {
                long orgId = Convert.ToInt64((((DynamicFormModel)this.View.Model).GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
                DynamicObject materialId = ((DynamicFormModel)this.View.Model).GetValue("FMATERIALID", rowIndex) as DynamicObject;
                // Only the first MaterialPurchase entry's default vendor is read.
                long supplierId = CommonExpand.GetDynamicValue<long>((materialId["MaterialPurchase"] as DynamicObjectCollection)[0], "DefaultVendor_Id");
                ((DynamicFormModel)this.View.Model).SetValue("FDefSupplierID", GetDefSupplierID(orgId, supplierId), rowIndex);
            }
        }

        /// <summary>
        /// Maps a supplier to the supplier record with the same master that belongs to the given
        /// organization, and returns 0 when there is none.
        /// </summary>
        private long GetDefSupplierID(long orgId, long supplierId)
        {
            // The self-join on FMasterID finds the application organization's copy of the default
            // vendor.
            string strSql = $@"select a.FSupplierID from T_BD_Supplier a inner join 
                T_BD_Supplier b on a.FMasterID=b.FMasterID where a.FUseOrgID={orgId} and b.FSupplierID={supplierId}";
            return DBUtils.ExecuteScalar(this.Context, strSql, 0L);
        }

        /// <summary>
        /// Reapplies the delivery-control flag for bills created by copy or by push.
        /// </summary>
        private void PushAndSelBillAfterBinderDataDo()
        {
            // A push qualifies in any status, while a copy qualifies only for a new bill.
            if ((this.View.OpenParameter.Status == OperationStatus.ADDNEW && this.View.OpenParameter.CreateFrom == CreateFrom.Copy) || this.View.OpenParameter.CreateFrom == CreateFrom.Push)
            {
                SetDefaultDeliveryControlByParameter();
            }
        }

        /// <summary>
        /// 设置可发上限
        /// </summary>
        /// <param name="e"></param>
        private void SetDeliveryMaxQty(DataChangedEventArgs e)
        {
            // Recomputes the row's two delivery ceilings after its approve quantity or base
            // quantity changes.
            int iRow = e.Row;

            object material = ((DynamicFormModel)this.View.Model).GetValue("FMaterialId", iRow);
            if (material == null)
            {
                return;
            }

            DynamicObject dynamicMaterial = ((DynamicFormModel)this.View.Model).GetValue("FMaterialId", iRow) as DynamicObject;

            //申请数量 基础单位
            var rationQtyP = Convert.ToDecimal(((DynamicFormModel)this.View.Model).GetValue("FApproveQty", iRow));
            var rationBaseQty = Convert.ToDecimal(((DynamicFormModel)this.View.Model).GetValue("FBaseUnitQty", iRow));
            // The over-delivery percentage is read from the first entry of the material's sales
            // data.
            var outStockLmtH = dynamicMaterial == null ? 0 : Convert.ToDecimal(((DynamicObjectCollection)dynamicMaterial["MaterialSale"])[0]["OutStockLmtH"]);

            IxbeNo.Core.BD.UnitConvert convertTypeP = null;
            ((DynamicFormModel)this.View.Model).BeginIniti();
            // The ceiling in the request unit is quantity × (1 + percentage / 100); for example,
            // 50 at 20% gives 60.
            var deliveryMaxQtyP = rationQtyP * (1 + (outStockLmtH) / 100);


            // This unit-to-base conversion is used only when the approve quantity changed; a
            // base-quantity change replaces it below.
            convertTypeP = GetConvertQtyRate(iRow, "UNITTOBASE");            
            // The edited field decides which quantity is the source: the base quantity when it
            // changed, otherwise the approve quantity.
            if (StringUtils.EqualsIgnoreCase(e.Field.Key, "FBASEUNITQTY"))
            {
                //发超上限=基本单位数量×（1+超发系数）
                //基本单位数量×（1+超发系数）
                var deliveryMaxQtyBase = rationBaseQty * (1 + (outStockLmtH) / 100);

                // The base ceiling is computed first and converted back to the request unit, so
                // both fields describe the same limit.
                convertTypeP = GetConvertQtyRate(iRow, "BASETOUNIT");
                ((DynamicFormModel)this.View.Model).SetValue("FDeliveryMaxQty", convertTypeP.ConvertQty(deliveryMaxQtyBase, string.Empty), iRow);
                ((DynamicFormModel)this.View.Model).SetValue("FBaseDeliveryMaxQty", deliveryMaxQtyBase, iRow);
            }
            else
            {
                ((DynamicFormModel)this.View.Model).SetValue("FDeliveryMaxQty", deliveryMaxQtyP, iRow);
                ((DynamicFormModel)this.View.Model).SetValue("FBaseDeliveryMaxQty", convertTypeP.ConvertQty(deliveryMaxQtyP, string.Empty), iRow);
            }
            ((DynamicFormModel)this.View.Model).EndIniti();
            // Only the request-unit ceiling is refreshed on screen, because the SetValue calls ran
            // inside BeginIniti and EndIniti.
            this.View.UpdateView("FDeliveryMaxQty", iRow);
        }

        /// <summary>
        /// 设置指定行的可发上限
        /// </summary>
        /// <param name="iRow"></param>
        private void SetRowDeliveryMaxQty(int iRow)
        {
            // Same calculation as the approve-quantity path of SetDeliveryMaxQty, used for a
            // copied row where no changed field is known.
            object material = ((DynamicFormModel)this.View.Model).GetValue("FMaterialId", iRow);
            if (material == null)
            {
                return;
            }

            DynamicObject dynamicMaterial = ((DynamicFormModel)this.View.Model).GetValue("FMaterialId", iRow) as DynamicObject;

            //申请数量 基础单位
            var rationQtyP = Convert.ToDecimal(((DynamicFormModel)this.View.Model).GetValue("FApproveQty", iRow));
            var rationBaseQty = Convert.ToDecimal(((DynamicFormModel)this.View.Model).GetValue("FBaseUnitQty", iRow));
            // With no sales data percentage the ceiling equals the quantity, as in the example 20
            // × 1 = 20.
            var outStockLmtH = dynamicMaterial == null ? 0 : Convert.ToDecimal(((DynamicObjectCollection)dynamicMaterial["MaterialSale"])[0]["OutStockLmtH"]);

            IxbeNo.Core.BD.UnitConvert convertTypeP = null;
            ((DynamicFormModel)this.View.Model).BeginIniti();
            var deliveryMaxQtyP = rationQtyP * (1 + (outStockLmtH) / 100);

            // The request-unit ceiling is converted to the base unit through the row's
            // unit-to-base rate.
            convertTypeP = GetConvertQtyRate(iRow, "UNITTOBASE");

            ((DynamicFormModel)this.View.Model).SetValue("FDeliveryMaxQty", deliveryMaxQtyP, iRow);
            ((DynamicFormModel)this.View.Model).SetValue("FBaseDeliveryMaxQty", convertTypeP.ConvertQty(deliveryMaxQtyP, string.Empty), iRow);
            ((DynamicFormModel)this.View.Model).EndIniti();
            // The screen needs an explicit refresh because the values were set during
            // initialization mode.
            this.View.UpdateView("FDeliveryMaxQty", iRow);
        }

        /// <summary>
        /// 根据参数设置发货控制
        /// </summary>
        private void SetDefaultDeliveryControlByParameter()
        {
            // The parameter is read first, since the field is set from the field it fills.
            GetControlDeliveryRateParamater();

            //根据参数来设置
            ((DynamicFormModel)this.View.Model).SetValue("FDeliveryControl", para_ControlDeliveryRate);
        }

        /// <summary>
        /// 获取参数-受控发货倍数
        /// </summary>
        private void GetControlDeliveryRateParamater()
        {
            // The application organization must already be set; the parameter is read for that
            // organization.
            DynamicObject applyOrgIdName = ((DynamicFormModel)this.View.Model).GetValue("FApplicationOrgId") as DynamicObject;
            long orgId = Convert.ToInt64(applyOrgIdName["Id"]);
            // FChkSendExcess is read from the organization's DE_SCMS_SystemParameter settings.
            object obj = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemProfile(Context, orgId, "DE_SCMS_SystemParameter", "FChkSendExcess", false);
            // A missing parameter counts as false.
            para_ControlDeliveryRate = obj != null && Convert.ToBoolean(obj);
        }

        /// <summary>
        /// 根据指定行获取单位转换率信息
        /// </summary>
        /// <param name="iRow"></param>
        /// <param name="sType"></param>
        /// <returns></returns>
        private UnitConvert GetConvertQtyRate(int iRow, string sType)
        {
            // Missing material or unit references become ID 0, which is still sent to the
            // conversion service.
            DynamicObject material = ((DynamicFormModel)this.View.Model).GetValue("FMaterialId", iRow) as DynamicObject;
            long nMaterialID = material == null ? 0 : Convert.ToInt64(material["Id"]);
            long nMaterialMasterID = material == null ? 0 : Convert.ToInt64(material["msterId"]);
            DynamicObject unit = ((DynamicFormModel)this.View.Model).GetValue("FUnitId", iRow) as DynamicObject;
            long nUnitID = unit == null ? 0 : Convert.ToInt64(unit["Id"]);
            DynamicObject baseUnit = ((DynamicFormModel)this.View.Model).GetValue("FBaseUnitId", iRow) as DynamicObject;
            long nBaseUnitID = baseUnit == null ? 0 : Convert.ToInt64(baseUnit["Id"]);
            UnitConvert convertTypeP = null;

            // The direction names which unit is the source; any value other than the two handled
            // returns null.
            switch (sType.ToUpperInvariant())
            {
                case "UNITTOBASE": //"单位换基本单位"
                    convertTypeP = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, new GetUnitConvertRateArgs()
                    {
                        MaterialId = nMaterialID,
                        MasterId = nMaterialMasterID,
                        SourceUnitId = nUnitID,//物料原单位ID
                        DestUnitId = nBaseUnitID//物料原基本单位ID
                    });
                    break;

                case "BASETOUNIT": //"基本单位换单位"
                    convertTypeP = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, new GetUnitConvertRateArgs()
                    {
                        MaterialId = nMaterialID,
                        MasterId = nMaterialMasterID,
                        SourceUnitId = nBaseUnitID,//物料原基本单位ID
                        DestUnitId = nUnitID //物料原单位ID
                    });
                    break;
            }

            // The callers call ConvertQty on the result without a null check, so only the two
            // handled directions may be passed.
            return convertTypeP;
        }

        /// <summary>
        /// 操作执行后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            // Both custom operations act only after a successful run; a failed result leaves the
            // form unchanged.
            base.AfterDoOperation(e);
            switch (e.Operation.Operation.ToUpperInvariant())
            {
                // Template import opens the order-template list; its selection callback appends
                // the rows.
                case "IMPORTGOODTEMPLET":
                    {
                        if (!e.OperationResult.IsSuccess)
                        {
                            return;
                        }
                        ShowGoodTempletList(SCM_OrderTemplet);
                    }
                    break;
                // After the payment status is updated the view is reloaded so the stored status is
                // shown.
                case "UPDPAYSTATUS" ://更新支付状态
                    {
                        if (!e.OperationResult.IsSuccess)
                        {
                            return;
                        }
                        this.View.Refresh();
                    }
                    break;
            }
        }

        /// <summary>
        /// 显示订货模板清单表单
        /// </summary>
        private void ShowGoodTempletList(string fromId)
        {
            // Stores the template form ID for GetGoodTempleList, which runs later inside the
            // selection callback.
            this.FormIDKey = fromId;

            DynamicObject ApplicationOrgId = this.Model.GetValue("FApplicationOrgId") as DynamicObject;
            // Templates are filtered by the application organization, so none can be listed until
            // one is chosen.
            if (ApplicationOrgId == null)
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("请选选择申请组织", "004011030002815", SubSystemType.SCM));
                return;
            }
            // 弹出订货模板列表单据
            ListShowParameter listShowParameter = new ListShowParameter();
            listShowParameter.FormId = fromId;
            // The list opens as a lookup with multiple selection and without organization
            // isolation; the filter itself limits rows to the application organization.
            listShowParameter.IsLookUp = true;
            listShowParameter.IsShowApproved = false;
            listShowParameter.IsShowUsed = false;
            listShowParameter.IsIsolationOrg = false;
            listShowParameter.MultiSelect = true;
            //强制刷新
            listShowParameter.ListFilterParameter.FilterChanged = true;
            //强制刷新列表
            listShowParameter.PageId = SequentialGuid.NewGuid().ToString();
            // The filter keeps templates used by the application organization whose status fields
            // and material status and can-order flags hold the listed values.
            listShowParameter.ListFilterParameter.Filter = string.Format(" FUseOrgId= {0} AND FFORBIDSTATUS='A' \r\n                                                  AND FDOCUMENTSTATUS='C' and FMATERIALID.FRACKSTATUS = 'A' AND FMATERIALID.FCANORDER='1' ", ApplicationOrgId["Id"]);
            // ReturnGoodTempletListFun receives the selected rows when the list closes.
            this.View.ShowForm(listShowParameter, ReturnGoodTempletListFun);
        }

        /// <summary>
        /// 回调方法
        /// </summary>
        /// <param name="result"></param>
        protected void ReturnGoodTempletListFun(FormResult result)
        {
            // Cancelling the list returns no data, and nothing is changed.
            if (result == null || result.ReturnData == null)
            {
                return;
            }
            // An empty selection ends here before any query is made.
            ListSelectedRow listRow = (result.ReturnData as ListSelectedRowCollection).FirstOrDefault();
            if (listRow == null)
            {
                return;
            }

            DynamicObjectType objType;
            // The entry's object type is needed to create new rows and the blank-row list.
            DynamicObjectCollection entityDataObject = GetEntityDataObject(out objType);

            ListSelectedRowCollection selectedRow = result.ReturnData as ListSelectedRowCollection;

            // The selection becomes a comma-separated list of template entry IDs.
            string selecedEntryIDs = GetSelecedEntryIDs(selectedRow);

            // The entry IDs are loaded with their organization, material, auxiliary property,
            // unit, quantity and dispatch organization.
            List<DynamicObject> goodTempleList = GetGoodTempleList(selecedEntryIDs);

            // Materials are mapped to the application organization, blank rows removed and
            // template rows appended, in that order.
            HandleResult(objType, entityDataObject, goodTempleList);

            //更新单据体字段值
            UpdateFieldValue(selectedRow);
        }

        /// <summary>
        /// 根据返回值更新单据体字段值
        /// </summary>
        /// <param name="rowList"></param>
        protected virtual void UpdateFieldValue(ListSelectedRowCollection rowList)
        {
            //子类实现
        }
        /// <summary>
        /// 获取单据体数据信息
        /// </summary>
        /// <param name="objType"></param>
        private DynamicObjectCollection GetEntityDataObject(out DynamicObjectType objType)
        {
            // Returns the live row collection of FEntity, so adding or removing objects in it
            // changes the bill.
            Entity entrysEntity = this.View.BusinessInfo.GetEntity("FEntity");
            objType = entrysEntity.DynamicObjectType;
            return this.Model.GetEntityDataObject(entrysEntity);
        }

        /// <summary>
        /// 处理返回值逻辑
        /// </summary>
        /// <param name="objType"></param>
        /// <param name="entityData"></param>
        /// <param name="resultList"></param>
        private void HandleResult(DynamicObjectType objType, DynamicObjectCollection entityData, List<DynamicObject> resultList)
        {
            // Materials are mapped first, so that only rows with a material valid in the
            // application organization are added.
            List<DynamicObject> lsGoodsTemplets = HandleDestId(resultList);

            // Blank rows are removed before new rows are appended, so the appended rows follow
            // directly after the filled ones.
            ClearNullRows(entityData, objType);

            // Each mapped template row becomes a new entry row.
            AddToThisEntity(lsGoodsTemplets, objType, entityData);
        }

        /// <summary>
        /// 获取订货模板
        /// </summary>
        /// <param name="keyIds"></param>
        private List<DynamicObject> GetGoodTempleList(string keyIds)
        {
            // The selected fields are the ones AddToThisEntity reads from each template row.
            List<SelectorItemInfo> selectorItemInfo = new List<SelectorItemInfo>();
            selectorItemInfo.Add(new SelectorItemInfo("FUseOrgId"));
            selectorItemInfo.Add(new SelectorItemInfo("FMaterialId"));
            selectorItemInfo.Add(new SelectorItemInfo("FAuxpropId"));
            selectorItemInfo.Add(new SelectorItemInfo("FUnitID"));
            selectorItemInfo.Add(new SelectorItemInfo("FQty"));
            selectorItemInfo.Add(new SelectorItemInfo("FDispatchOrgId"));
            // Template entries are ordered by newest template first, then by entry ID.
            QueryBuilderParemeter param = new QueryBuilderParemeter()
            {
                FormId = FormIDKey,
                SelectItems = selectorItemInfo,
                FilterClauseWihtKey = string.Format(" FEntryID in ({0}) ", keyIds),
                OrderByClauseWihtKey = " FID desc,FEntryID "
            };
            // The query runs on the form whose ID ShowGoodTempletList stored in FormIDKey.
            DynamicObjectCollection ddc = QueryServiceHelper.GetDynamicObjectCollection(Context, param);
            return ddc.ToList();
        }

        /// <summary>
        /// 处理订货模板物料ID 组织来处理到对应的物料ID
        /// </summary>
        /// <param name="resultList"></param>
        private List<DynamicObject> HandleDestId(List<DynamicObject> resultList)
        {
            // Template materials from another organization are mapped through allocation records
            // to the application organization's copies.
            List<DynamicObject> _newList = new List<DynamicObject>();
            DynamicObject ApplicationOrgId = this.Model.GetValue("FApplicationOrgId") as DynamicObject;
            long iOrgId = Convert.ToInt64(ApplicationOrgId["Id"]);
            List<AllocateSourceInfo> paramList = new List<AllocateSourceInfo>();
            foreach (var item in resultList)
            {
                // As soon as any template row already uses the application organization, the whole
                // list is returned unmapped.
                if (Convert.ToInt64(item["FUseOrgId"]) == iOrgId)//当前组织相同，则传物料ID过去
                {
                    return resultList;
                }
                // Each template material is queued as an allocation source to look up in the
                // application organization.
                paramList.Add(new AllocateSourceInfo()
                {
                    FormId = "BD_MATERIAL",
                    SourceId = item["FMaterialId"].ToString(),
                    DestOrgId = iOrgId.ToString()
                });
            }
            // The allocation service returns source-to-destination material pairs for the
            // application organization.
            DynamicObjectCollection retDycMaterial = OrganizationServiceHelper.GetAllocatedDestInfo(this.Context, paramList, false);
            // When no allocation is found, a notice is shown and the loop below keeps no rows.
            if (retDycMaterial.Count == 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("物料未分配或已下架", "004011030006115", SubSystemType.SCM), MessageBoxType.Notice);
            }
            foreach (var item in resultList)
            {
                // A template material matched as a source is replaced by its allocated destination
                // material.
                DynamicObject dycDestMaterial = retDycMaterial.Where(p => Convert.ToInt64(p["FSOURCEID"]) == Convert.ToInt64(item["FMaterialId"])).FirstOrDefault();
                if (dycDestMaterial != null)
                {
                    item["FMaterialId"] = dycDestMaterial["FDESTID"];
                    _newList.Add(item);
                }
                else
                {
                    // Otherwise a match is looked for through the destination column, and the
                    // source material is used instead.
                    dycDestMaterial = retDycMaterial.Where(p => Convert.ToInt64(p["FSDESTID"]) == Convert.ToInt64(item["FMaterialId"])).FirstOrDefault();
                    if (dycDestMaterial != null)
                    {
                        item["FMaterialId"] = dycDestMaterial["FSOURCEID"];
                        _newList.Add(item);
                    }
                }
            }
            // Template rows with no match in either direction are dropped.
            return _newList;
        }

        /// <summary>
        /// 将订货模板数据 转换到表体
        /// </summary>
        /// <param name="resultList"></param>
        /// <param name="objType"></param>
        /// <param name="entityData"></param>
        private void AddToThisEntity(List<DynamicObject> resultList, DynamicObjectType objType, DynamicObjectCollection entityData)
        {
            // Each template row is appended as one new entry row.
            for (int i = 0; i < resultList.Count; i++)
            {
                // Clearing inside the loop removes the previous row again when its material did
                // not resolve, so rows stay contiguous.
                ClearNullRows(entityData, objType);

                //开始行索引
                int startRow = entityData.Count;
                // Values are read by key from the query result; a missing auxiliary property
                // converts to 0.
                long materialId = Convert.ToInt64(resultList[i]["FMaterialId"]);
                long auxPropId = Convert.ToInt64(resultList[i]["FAuxPropId"]);
                long unitID = Convert.ToInt64(resultList[i]["FUnitID"]);
                double qty = Convert.ToDouble(resultList[i]["FQty"]);
                long dispatchOrgId = Convert.ToInt64(resultList[i]["FDispatchOrgId"]);

                //新增时需向实体数据集合添加数据对象,前台界面才会显示数据
                Kingdee.BOS.Orm.DataEntity.DynamicObject newCostRow = new Kingdee.BOS.Orm.DataEntity.DynamicObject(objType);
                // The new object is added to the collection before its fields are set, so the
                // model can address it by index.
                entityData.Add(newCostRow);

                // Seq is 1-based, so a bill with 3 filled rows gives the new row index 3 and Seq
                // 4.
                newCostRow["seq"] = startRow + 1;

                // Setting the material and running its update service fills the fields that depend
                // on the material.
                this.Model.SetValue("FMaterialId", materialId, startRow);
                this.View.InvokeFieldUpdateService("FMaterialId", startRow);
                // Unit, quantity, dispatch organization, arrival date and status fields are set
                // only when the material was accepted.
                if (this.Model.GetValue("FMaterialId", startRow) != null)
                {
                    this.Model.SetValue("FUnitId", unitID, startRow);
                    this.Model.SetValue("FAuxPropId", auxPropId, startRow);
                    this.Model.SetValue("FReqQty", qty, startRow);
                    this.View.InvokeFieldUpdateService("FReqQty", startRow);
                    this.Model.SetValue("FDispatchOrgIdDetail", dispatchOrgId, startRow);
                    this.View.InvokeFieldUpdateService("FDispatchOrgIdDetail", startRow);
                    // The arrival date is set to the bill's application date.
                    this.Model.SetValue("FArrivalDate", ((DynamicFormModel)this.View.Model).GetValue("FAppDate"), startRow);
                    this.View.InvokeFieldUpdateService("FArrivalDate", startRow);
                    this.Model.SetValue("FMRPTerminateStatus", "A", startRow);
                    this.View.InvokeFieldUpdateService("FMRPTerminateStatus", startRow);
                    this.Model.SetValue("FMRPCloseStatus", "A", startRow);
                    this.View.InvokeFieldUpdateService("FMRPCloseStatus", startRow);
                }
            }
            // The grid and view state are refreshed once after all rows are added, and the bill is
            // marked changed so the user must save.
            this.View.UpdateView("FEntity");
            this.View.UpdateViewState();
            this.Model.DataChanged = true;
        }

        /// <summary>
        /// 清掉单据体中的空白行
        /// </summary>
        /// <param name="entityData"></param>
        /// <param name="objType"></param>
        private static void ClearNullRows(DynamicObjectCollection entityData, DynamicObjectType objType)
        {
            //清空空白行
            DynamicObjectCollection nullIDRows = new DynamicObjectCollection(objType, null);
            // Rows are gathered first and removed afterwards, because removing from a collection
            // while a foreach walks it throws.
            foreach (Kingdee.BOS.Orm.DataEntity.DynamicObject entry in entityData)
            {
                // A row counts as blank when it has no material.
                if (entry["MaterialId"] == null)
                {
                    nullIDRows.Add(entry);
                }
            }
            foreach (var entry in nullIDRows)
            {
                entityData.Remove(entry);
            }
        }
        /// <summary>
        /// 验证物料是否可订货
        /// </summary>
        /// <param name="materialId"></param>
        /// <returns></returns>
        private bool CheckMaterialStatus(long materialId)
        {
            // The material must be on the rack and orderable, with its status fields holding the
            // listed values.
            string sql = $@"select TBM.FMaterialID from T_BD_MATERIAL TBM
             INNER JOIN T_DEBD_MaterialDining TDMD ON TDMD.FMATERIALID = TBM.FMATERIALID AND TDMD.FRACKSTATUS = 'A'
             WHERE TBM.FMaterialID={materialId} and FDOCUMENTSTATUS = 'C' and FFORBIDSTATUS='A' and FCANORDER='1' ";

            DynamicObjectCollection MaterialIDList = DBUtils.ExecuteDynamicObject(this.Context, sql);

            // True when at least one row matches the material.
            return MaterialIDList != null && MaterialIDList.Count > 0;
        }

        /// <summary>
        /// 获取已选择的entry行的内码
        /// </summary>
        /// <param name="rowList"></param>
        /// <returns></returns>
        private string GetSelecedEntryIDs(ListSelectedRowCollection rowList)
        {
            // Builds the comma-separated entry IDs; for example, entries 101 and 102 give
            // "101,102".
            string selecedEntryIDs = string.Empty;
            foreach (ListSelectedRow row in rowList)
            {
                // Selections made at entry level carry their entry keys, and those are used
                // directly.
                if (row.EntryPrimaryKeyValue != string.Empty)
                {
                    selecedEntryIDs += row.EntryPrimaryKeyValue + ",";
                }
            }

            // A header-level selection has no entry keys, so every entry of the selected templates
            // is looked up instead.
            if (selecedEntryIDs == string.Empty)
            {
                // The set drops duplicate template IDs when several selected rows share a header.
                HashSet<long> ids = new HashSet<long>();
                foreach (ListSelectedRow row in rowList)
                {
                    if (row.PrimaryKeyValue != string.Empty && !ids.Contains(Convert.ToInt64(row.PrimaryKeyValue)))
                    {
                        ids.Add(Convert.ToInt64(row.PrimaryKeyValue));
                    }
                }

                //for paging, 当主键(非使用组织分类)列表第一页请求多页得到的数据,但是此时无EntryPrimaryKeyValue
                if (ids.Count > 0)
                {
                    // Template IDs are joined with commas for the IN clause.
                    string concatIds = string.Join<long>(",", ids.ToArray<long>());
                    // Only template entries whose materials pass the status, rack and can-order
                    // filters are returned.
                    string sqlCmdText = $@"select TSO.FEntryID 
                    from T_SCM_OrderTempletEntry TSO
                    INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSO.FMATERIALID and FDOCUMENTSTATUS = 'C' and FFORBIDSTATUS='A'
                    INNER JOIN T_DEBD_MaterialDining TDMD ON TDMD.FMATERIALID = TBM.FMATERIALID AND TDMD.FRACKSTATUS = 'A' AND FCANORDER='1'  
                    where TSO.FID in ({concatIds})";

                    DynamicObjectCollection orderTempletLookUp = DBUtils.ExecuteDynamicObject(this.Context, sqlCmdText);
                    foreach (DynamicObject dynamicorderTempletLookUp in orderTempletLookUp)
                    {
                        selecedEntryIDs += dynamicorderTempletLookUp["FEntryID"].ToString() + ",";
                    }
                }
            }
            // The trailing comma is trimmed; an empty selection returns an empty string.
            selecedEntryIDs = selecedEntryIDs.Trim(new char[] { ',' });

            return selecedEntryIDs;
        }

        /// <summary>
        /// 显示订单在线支付明细
        /// </summary>
        private void ShowOnlinePayInfo()
        {
            //弹出订单在线支付明细列表
            ListShowParameter listShowParameter = new ListShowParameter();
            // The payment records are shown inside the current container as a plain list with its
            // menu hidden.
            listShowParameter.FormId = "JALMEREN_Mobile_OnlinePayDetail";//门店订货终端-订单在线状态信息集
            listShowParameter.OpenStyle.ShowType = ShowType.InContainer;
            listShowParameter.PageId = Guid.NewGuid().ToString();

            // The bill's own ID selects the payment records that list this goods-request bill as
            // their source.
            long Id = Convert.ToInt64(this.Model.DataObject["Id"]);
            listShowParameter.ListFilterParameter.Filter = $"FSOURCEBILLTYPE = 'DE_SCMS_ApplyGools' and  FSOURCEBILLID = '{Id}'";
            listShowParameter.IsIsolationOrg = false;
            listShowParameter.IsShowQuickFilter = false;
            listShowParameter.IsShowFilter = false;
            listShowParameter.HideListMenu = true;
            this.View.ShowForm(listShowParameter);
        }

        /// <summary>
        /// Splits the header outbound fee evenly across delivery units and writes the same unit
        /// price to every row.
        /// </summary>
        private void CalculateDeliverFee()
        {
            // The fee is read from the header and spread over the total delivery units of all
            // rows.
            decimal outStockFee = Convert.ToDecimal(this.Model.GetValue("FOutStockFee"));
            Entity entity = this.View.BusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection col = Model.GetEntityDataObject(entity);
            //总配送份数
            decimal totalDeliverFeeUnitQty = col.Sum(p => Convert.ToDecimal(p["DeliverFeeUnitQty"]));
            //按总配送份数分摊配送费，计算单价
            decimal cal_Price = totalDeliverFeeUnitQty > 0 ? outStockFee / totalDeliverFeeUnitQty : 0;
            // Each row is set through the field object, so the same value reaches every row of the
            // collection.
            Field field = Model.BillBusinessInfo.GetField("FDeliverFeePrice");
            foreach (DynamicObject dy in col)
            {
                Model.SetValue(field, dy, cal_Price);
            }
        }

        /// <summary>
        /// 从单据转换界面之前 重新排序下
        /// </summary>
        /// <param name="e"></param>
        private void SortConvertOpForm(ShowConvertOpFormEventArgs e)
        {
            #region 兼容5.2暂时修改下排序逻辑
            // The ranking applies only to push; other conversions keep the list as given.
            if (e.ConvertOperation != FormOperationEnum.Push)
            {
                return;
            }
            //自定义排序规则
            Dictionary<string, int> formSort = new Dictionary<string, int>();
            // Higher numbers sort first, so SAL_OUTSTOCK (8) comes first and AP_REFUNDBILL (1)
            // last.
            formSort.Add("AP_REFUNDBILL", 1);
            formSort.Add("JALMEREN_RefundApply", 2);
            formSort.Add("AP_PAYBILL", 3);
            formSort.Add("DE_SCMH_ApplyGoodsSum", 4);
            formSort.Add("AR_REFUNDBILL", 5);
            formSort.Add("PUR_PurchaseOrder", 6);
            formSort.Add("AR_RECEIVEBILL", 7);
            formSort.Add("SAL_OUTSTOCK", 8);

            //按照自定义规则排序
            List<ConvertBillElement> bills = e.Bills as List<ConvertBillElement>;
            // Returning 1 when x ranks lower puts x after y, which sorts the list in descending
            // rank order.
            bills.Sort((ConvertBillElement x, ConvertBillElement y) =>
            {
                // Forms not in the table get rank 0 from TryGetValue, so they sort after every
                // ranked form.
                int xSort;
                formSort.TryGetValue(x.FormID, out xSort);
                int ySort;
                formSort.TryGetValue(y.FormID, out ySort);
                if (xSort < ySort)
                    return 1;
                else if (xSort == ySort)
                    return 0;
                else
                    return -1;
            });
            #endregion
        }

        #endregion

        #region 私有成员
        /// <summary>
        /// Set by ShowGoodTempletList and read by GetGoodTempleList as the template query's form
        /// ID.
        /// </summary>
        private string FormIDKey = string.Empty;
        #endregion
    }
}
