/*
 * Turns a JSON post from a mobile client into a saved bill of one of twelve supported forms. It
 * builds a server-side bill view for the form id and either keeps it as a new bill or reloads an
 * existing bill when Model.FId is above zero. A form-specific fill method then copies header
 * fields and entry rows from the JSON onto the view's model. The data is saved through the
 * business data service, and the outcome is wrapped into a fixed JSON result shape. Context,
 * billView, dynamicFormView, paramModel and isModify are set by ExecuteService and read by every
 * helper, so they hold one request at a time. The view must exist, and dynamicFormView must be
 * assigned, before any fill method writes a value.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.SCM.App.Core.Common;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Common.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.SCM.App.Core
{
    public partial class SaveService
    {
        /// <summary>
        /// 微信支付
        /// </summary>
        private static string WXPayType = "1";
        /// <summary>
        /// 支付宝支付
        /// </summary>
        private static string AliPayType = "2";
        /// <summary>
        /// 其他电子支付
        /// </summary>
        private static string OtherPayType = "4";
        /// <summary>
        /// 在线充值
        /// </summary>
        private const string RechargeTypeOnline = "2";//在线充值

        /// <summary>
        /// 上下文信息
        /// </summary>
        public Context Context { get; set; }
        /// <summary>
        /// 操作单据视图
        /// </summary>
        public IBillView billView { get; set; }
        /// <summary>
        /// 操作单据动态表单服务视图
        /// </summary>
        public IDynamicFormViewService dynamicFormView { get; set; }
        /// <summary>
        /// 参数Model
        /// </summary>
        public JSONObject paramModel { get; set; }
        /// <summary>
        /// 是否修改单据
        /// </summary>
        public bool isModify { get; set; }

        /// <summary>
        /// 服务列表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="formId"></param>
        /// <param name="posData"></param>
        /// <returns></returns>
        public JSONObject ExecuteService(Kingdee.BOS.Context ctx, string formId, string posData)
        {
            // Every helper reads Context, billView, paramModel and isModify from the instance
            // rather than from parameters. These assignments therefore have to happen before
            // ModifyBill, FillPropertys or Save run, and one instance serves one request at a
            // time.
            this.Context = ctx;
            // 创建视图
            this.billView = CreateView(formId);
            // The key stays "0" when the model carries no FId, which sends the request down the
            // new-bill path below.
            string pkValue = "0";
            // posData must be JSON text whose "Model" member is an object. Every fill method reads
            // its header fields and entry arrays from this object.
            this.paramModel = JSONObject.Parse(posData).GetJSONObject("Model");
            this.isModify = false;

            // FId can be any value Convert.ToInt64 accepts. For example, FId 1024 makes isModify
            // true and reloads bill 1024, while FId 0 or a negative number leaves the view as a
            // fresh new bill.
            if (this.paramModel.ContainsKey("FId"))
            {
                pkValue = this.paramModel.Get("FId").ToString();
                // A non-numeric FId makes Convert.ToInt64 throw, so the request fails before any
                // field is written.
                this.isModify = Convert.ToInt64(pkValue) > 0;
            }
            if (!this.isModify)
            {
                // The result wrapper starts as a success from MobileCommonService and is passed by
                // ref, so CreateBill can replace it with the response that goes back to the client
                // when it declines.
                bool result = true;
                JSONObject res = MobileCommonService.WrapSuccess(null);
                result = CreateBill(ref res);
                // A false result ends the request right here with whatever CreateBill put into
                // res. No fill, save or network commit takes place.
                if (!result)
                {
                    return res;
                }
            }
            else
            {
                // Switches the open parameter to edit mode for pkValue and reloads the model, so
                // the fill methods then see the stored header and stored entry rows.
                this.ModifyBill(pkValue);
            }
            // This is the same view object, viewed through its service interface. SetValue,
            // SetValueByNumber and SetValueById all call through this field, so it must be set
            // before FillPropertys starts writing values.
            this.dynamicFormView = this.billView as IDynamicFormViewService;
            // Filled by FillPropertys with the property name that Save reads the new bill number
            // from.
            string numberKey;
            JSONObject saveRes = new JSONObject();
            try
            {
                // FillPropertys runs the fill method for formId and returns false only for an
                // unsupported id, in which case nothing is written to the view.
                if (FillPropertys(formId, out numberKey))
                {
                    OperateOption option = OperateOption.Create();
                    // The whole post is parsed again here so that SetOperateOption sees the
                    // top-level object, which carries InterationFlags, rather than the Model part.
                    SetOperateOption(option, JSONObject.Parse(posData));
                    saveRes = Save(option, numberKey);
                }
                else
                {
                    // An unknown form id produces an error response with row index -1 and no save
                    // attempt.
                    saveRes = this.WrapError(
                    new SaveErrorResult[]{
                    new SaveErrorResult("不支持对应FormId的单据",-1)});
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on every path out of the try, including exceptions thrown by the fill
                // methods (such as the ArgumentException from the stock count input checks) and by
                // Save.
                this.billView.CommitNetworkCtrl();
            }



            // Holds either the wrapper built by Save or the unsupported-form error.
            return saveRes;
        }

        /// <summary>
        /// 填充属性内容
        /// </summary>
        /// <param name="formId"></param>
        /// <param name="numberKey"></param>
        /// <returns></returns>
        private bool FillPropertys(string formId, out string numberKey)
        {
            // Each supported form id maps to exactly one fill method and to the saved-bill
            // property that holds its number. The two template forms use "Number" and the other
            // ten use "BillNo".
            bool result = true;
            switch (formId)
            {
                // The match is an exact, case-sensitive string comparison, so a form id that
                // differs only in case falls through to default.
                case "DE_SCMS_ApplyGools":
                    this.FillApplyGoodsPropertys();
                    numberKey = "BillNo";
                    break;
                case "JALMEREN_SCM_OrderTemplet":
                    this.FillOrderTemplatePropertys();
                    numberKey = "Number";
                    break;
                case "DE_SCMS_ALLOTRECEIPT":
                    this.FillAllotReceiptPropertys();
                    numberKey = "BillNo";
                    break;
                case "DE_SCMS_DRB":
                    this.FillDrbPropertys();
                    numberKey = "BillNo";
                    break;
                case "JALMEREN_StockCountSchemeTemplet":
                    this.FillStockCountSchemeTemplatePropertys();
                    numberKey = "Number";
                    break;
                case "STK_StockCountInput":
                    this.FillStockCountInputPropertys();
                    numberKey = "BillNo";
                    break;
                case "STK_TransferDirect":
                    this.FillTransferDirectPropertys();
                    numberKey = "BillNo";
                    break;
                case "JALMEREN_Mobile_RechargeBill":
                    this.FillRechargeBillPropertys();
                    numberKey = "BillNo";
                    break;
                case "JALMEREN_Mobile_WithdrawCash":
                    this.FillWithdrawCashPropertys();
                    numberKey = "BillNo";
                    break;
                case "DE_SCMH_DamageOutStock":
                    this.FillDamageOutStockPropertys();
                    numberKey = "BillNo";
                    break;
                case "STK_InStock":
                    this.FillInStockPropertys();
                    numberKey = "BillNo";
                    break;
                case "PUR_MRB":
                    this.FillMRBPropertys();
                    numberKey = "BillNo";
                    break;
                // Any other form id returns false and an empty numberKey. ExecuteService turns
                // this into the unsupported-form error.
                default:
                    result = false;
                    numberKey = "";
                    break;
            }
            return result;
        }
        /// <summary>
        /// 获取辅助属性FID
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private object GetAuxPropId(JSONObject entity)
        {
            // Returns null when the entry has no FAuxPropEntity key or its value is null. Because
            // SetValue ignores null, the row's FAUXPROPID is then left as it was.
            if (this.GetParamValue(entity, "FAuxPropEntity") == null)
            {
                return null;
            }
            // Otherwise the value's string form is passed together with the form id
            // "BD_FLEXSITEMDETAILV" to BaseFunc.AuxPropSave, and its return value is written into
            // FAUXPROPID by the callers.
            string auxrpEnity = this.GetParamValue(entity, "FAuxPropEntity").ToString();
            return BaseFunc.AuxPropSave(this.Context, auxrpEnity, "BD_FLEXSITEMDETAILV");
        }
        /// <summary>
        /// 要货申请单
        /// </summary>
        private void FillApplyGoodsPropertys()
        {
            // Fills the request header in four steps. First it syncs the existing rows of FEntity
            // with the sent array, then appends the new rows, then appends present rows collected
            // from both. Finally it sets FOutStockFee and the payment entry.
            string eneityKey = "FEntity";
            // Bill type, application and receive orgs and FCreateFrom are written only for a new
            // bill. On modify they keep their stored values.
            if (!this.isModify)
            {
                this.SetValue("FBillTypeId", GetParamValue(paramModel, "FBillTypeId", "FBillTypeId"));
                this.SetValueByNumber("FApplicationOrgId", GetParamValue(paramModel, "FApplicationOrgId", "FNumber"));
                this.SetValueByNumber("FReceiveOrgId", GetParamValue(paramModel, "FReceiveOrgId", "FNumber"));
                this.SetValue("FCreateFrom", GetParamValue(paramModel, "FCreateFrom"));
                // Clears the default rows of a new bill, so the sync loop below finds nothing to
                // match and every sent row is appended as new.
                this.billView.Model.DeleteEntryData(eneityKey);
            }
            //申请部门
            this.SetValueById("FApplicationDeptId", GetParamValue(paramModel, "FApplicationDeptId", "FDeptId"));
            this.SetValue("FNote", GetParamValue(paramModel, "FNote"));
            this.SetValue("FOutStockType", GetParamValue(paramModel, "FOutStockType"));
            this.SetValue("FIsOfflinePay", GetParamValue(paramModel, "FIsOfflinePay"));
            this.SetValue("FMobileOrderType", GetParamValue(paramModel, "FMobileOrderType"));
            this.SetValue("FIsIncludedTax", GetParamValue(paramModel, "FIsIncludedTax"));//是否包含税
            this.SetValue("FIsAgentPurchase", GetParamValue(paramModel, "FIsAgentPurchase"));
            //获取订单的所有行
            Entity ent = this.billView.Model.BusinessInfo.GetEntity(eneityKey);
            // The code later indexes subentityCol[row] for rows it has just created, so it treats
            // this collection as the live entry data whose Count follows the adds and deletes made
            // through the model.
            DynamicObjectCollection subentityCol = this.billView.Model.GetEntityDataObject(ent);
            // FEntity is expected to be a JSON array of row objects. Matched items are removed
            // from it during the sync, so after the loop it holds only the rows that have to be
            // appended.
            JSONArray paramEntityCol = this.paramModel["FEntity"] as JSONArray;

            JSONArray presentParams = new JSONArray();
            //遍历删除已经不存在的行
            for (int i = subentityCol.Count - 1; i >= 0; i--)
            {
                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, i);
                long entryId = Convert.ToInt64(subentityCol[i]["Id"]);
                bool isdel = true;
                for (int j = 0; j < paramEntityCol.Count; j++)
                {
                    JSONObject paramEntity = paramEntityCol[j] as JSONObject;
                    // Convert.ToInt64(null) is 0, so a sent row without FEntryId can only match a
                    // stored row whose Id is 0 and is otherwise left in the array as a new row.
                    long paramEntryId = Convert.ToInt64(GetParamValue(paramEntity, "FEntryId"));

                    if (entryId == paramEntryId)
                    {
                        this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), i);
                        this.SetValueById("FPriceUnitId", GetParamValue(paramEntity, "FPriceUnitId", "FUnitId"), i);
                        this.SetValueById("FDeliverFeeUnitId", GetParamValue(paramEntity, "FDeliverFeeUnitId", "FUnitId"), i);

                        this.SetValue("FReqQty", GetParamValue(paramEntity, "FReqQty"), i);
                        this.SetValue("FArrivalDate", GetParamValue(paramEntity, "FArrivalDate"), i);
                        this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), i);

                        this.SetValue("FEntryNote", GetParamValue(paramEntity, "FEntryNote"), i);
                        this.SetValue("FTaxPrice", GetParamValue(paramEntity, "FTaxPrice"), i);
                        this.SetValue("FTaxRate", GetParamValue(paramEntity, "FTaxRate"), i);

                        // Removing item j and breaking out at once is safe for the inner loop. It
                        // also keeps a sent row from matching a second stored row or being
                        // appended again later.
                        paramEntityCol.RemoveAt(j);
                        isdel = false;

                        //施工宝费用
                        string paramEntryPMid = this.billView.Model.GetValue("FPresentMaterialId", i).ToString();
                        presentParams.AddRange(
                            GetParamPresents(paramEntity, paramEntryPMid)
                            );
                        break;
                    }

                }
                // A stored row that no sent item refers to is deleted. The client therefore has to
                // resend every row it wants to keep, not only the changed ones.
                if (isdel)
                {
                    this.billView.Model.DeleteEntryRow(eneityKey, i);
                }

            }

            // Counted after the deletions. For example, with 5 stored rows of which 2 are
            // unmatched, 3 remain, so 4 leftover sent rows are created and filled at indexes 3 to
            // 6.
            int currentCount = subentityCol.Count;
            //如果相应中还有剩余，则说明存在新添加的物料，则添加这些行
            if (paramEntityCol.Count > 0)
            {
                this.billView.Model.BatchCreateNewEntryRow(eneityKey, paramEntityCol.Count);
            }
            //遍历剩余的物料 并添加到对应的行当中
            for (int i = 0; i < paramEntityCol.Count; i++)
            {
                JSONObject paramEntity = paramEntityCol[i] as JSONObject;

                int row = i + currentCount;
                // Each new row gets a fresh GUID string as its FPresentMaterialId. The same GUID
                // is passed to GetParamPresents below, so that row's present rows carry it as
                // FPresentParentMaterialId.
                string parentMaterialId = Guid.NewGuid().ToString();
                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, row);
                this.SetValueById("FMaterialId", GetParamValue(paramEntity, "FMaterialId", "FMaterialId"), row);
                //基本，辅助，销售计价单位ID
                this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), row);
                this.SetValueById("FPriceUnitId", GetParamValue(paramEntity, "FPriceUnitId", "FUnitId"), row);
                this.SetValueById("FDeliverFeeUnitId", GetParamValue(paramEntity, "FDeliverFeeUnitId", "FUnitId"), row);
                this.SetValue("FReqQty", GetParamValue(paramEntity, "FReqQty"), row);

                this.SetValue("FArrivalDate", GetParamValue(paramEntity, "FArrivalDate"), row);
                //购货策略数据
                this.SetValue("FPresentMaterialId", parentMaterialId, row);
                this.SetValue("FEntryNote", GetParamValue(paramEntity, "FEntryNote"), row);
                this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), row);
                this.SetValue("FTaxPrice", GetParamValue(paramEntity, "FTaxPrice"), row);
                this.SetValue("FTaxRate", GetParamValue(paramEntity, "FTaxRate"), row);

                presentParams.AddRange(
                            GetParamPresents(paramEntity, parentMaterialId)
                            );

                //添加销售政策分录
                SetSaleSchemeEntity(paramEntity, subentityCol[row]);
            }

            // Counted again after the new rows were added, so present rows go after every ordinary
            // row. For example, 3 kept rows plus 4 new rows give 7, and two present rows land at 7
            // and 8.
            currentCount = subentityCol.Count;
            if (presentParams.Count > 0)
            {
                this.billView.Model.BatchCreateNewEntryRow(eneityKey, presentParams.Count);
            }
            //遍历添加施工宝(服务)物料
            for (int i = 0; i < presentParams.Count; i++)
            {
                JSONObject paramEntity = presentParams[i] as JSONObject;

                int row = i + currentCount;
                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, row);
                this.SetValueById("FMaterialId", GetParamValue(paramEntity, "FMaterialId", "FMaterialId"), row);
                this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), row);
                this.SetValueById("FDeliverFeeUnitId", GetParamValue(paramEntity, "FDeliverFeeUnitId", "FUnitId"), row);
                this.SetValue("FReqQty", GetParamValue(paramEntity, "FReqQty"), row);
                this.SetValue("FArrivalDate", GetParamValue(paramEntity, "FArrivalDate"), row);
                //购货策略数据
                this.SetValue("FPresentParentMaterialId", GetParamValue(paramEntity, "FParentMaterialId"), row);
                // Present rows are marked with FIsPresent "1" and linked to their parent through
                // FPresentParentMaterialId. Unlike ordinary rows, they get no FPriceUnitId and no
                // FEntryNote.
                this.SetValue("FIsPresent", "1", row);
                this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), row);
                this.SetValue("FTaxPrice", GetParamValue(paramEntity, "FTaxPrice"), row);
                //购货策略商品税率
                this.SetValue("FTaxRate", GetParamValue(paramEntity, "FTaxRate"), row);

                // Present rows get their own FDiscEntry sub-rows in the same way as ordinary rows.
                SetSaleSchemeEntity(paramEntity, subentityCol[row]);
            }
            // Written to row 0 only when the key is sent. A non-numeric value makes
            // Convert.ToDecimal throw.
            object FOutStockFee = this.GetParamValue(paramModel, "FOutStockFee");
            if (FOutStockFee != null)
            {
                this.SetValue("FOutStockFee", Convert.ToDecimal(FOutStockFee), 0);
            }



            // Runs after all entry rows are in place, and changes only FPaymentEntity and
            // FIsPayment.
            SetApplyGoolsPayments();
        }
        /// <summary>
        /// 销售订单手机模板
        /// </summary>
        private void FillOrderTemplatePropertys()
        {
            // Uses the same sync as the request bill: it updates matched rows, deletes unmatched
            // ones and appends the rest. Here only unit, quantity and aux property are written,
            // with no presents or discount sub-rows.
            string eneityKey = "FEntity";
            // Create and use orgs, the dept and FCreateFrom are written only for a new template,
            // and its default rows are cleared so that all sent rows are appended.
            if (!this.isModify)
            {
                this.SetValueByNumber("FCreateOrgId", GetParamValue(paramModel, "FCreateOrgId", "FNumber"));
                this.SetValueByNumber("FUseOrgId", GetParamValue(paramModel, "FUseOrgId", "FNumber"));
                this.SetValueById("FDeptId", GetParamValue(paramModel, "FDeptId", "FDeptId"));
                this.SetValue("FCreateFrom", GetParamValue(paramModel, "FCreateFrom"));
                this.billView.Model.DeleteEntryData(eneityKey);
            }
            // The name is written on both paths and is skipped when it is not sent.
            this.SetValue("FName", this.GetParamValue(paramModel, "FName"));
            //获取订单的所有行
            Entity ent = this.billView.Model.BusinessInfo.GetEntity(eneityKey);
            DynamicObjectCollection subentityCol = this.billView.Model.GetEntityDataObject(ent);
            JSONArray paramEntityCol = this.paramModel["FEntity"] as JSONArray;
            // The loop goes backwards so that deleting index i leaves the indexes of the rows
            // still to be visited unchanged.
            for (int i = subentityCol.Count - 1; i >= 0; i--)
            {
                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, i);
                long entryId = Convert.ToInt64(subentityCol[i]["Id"]);
                bool isdel = true;
                for (int j = 0; j < paramEntityCol.Count; j++)
                {
                    JSONObject paramEntity = paramEntityCol[j] as JSONObject;
                    // A sent row without FEntryId converts to 0 and stays in the array to be
                    // appended.
                    long paramEntryId = Convert.ToInt64(GetParamValue(paramEntity, "FEntryId"));

                    if (entryId == paramEntryId)
                    {
                        this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), i);
                        this.SetValue("FQty", GetParamValue(paramEntity, "FQty"), i);
                        this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), i);

                        paramEntityCol.RemoveAt(j);
                        isdel = false;
                        break;
                    }

                }
                // A stored row with no sent counterpart is removed from the template.
                if (isdel)
                {
                    this.billView.Model.DeleteEntryRow(eneityKey, i);
                }
            }

            // The leftover sent rows are appended after the rows that survived the sync.
            int currentCount = subentityCol.Count;
            if (paramEntityCol.Count > 0)
            {
                this.billView.Model.BatchCreateNewEntryRow(eneityKey, paramEntityCol.Count);
            }
            for (int i = 0; i < paramEntityCol.Count; i++)
            {
                JSONObject paramEntity = paramEntityCol[i] as JSONObject;

                int row = i + currentCount;

                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, row);
                this.SetValueById("FMaterialId", GetParamValue(paramEntity, "FMaterialId", "FMaterialId"), row);
                this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), row);
                this.SetValue("FQty", GetParamValue(paramEntity, "FQty"), row);

                this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), row);
            }


        }

        /// <summary>
        /// 物资调拨申请单手机模板"DE_SCMS_ALLOTRECEIPT"
        /// </summary>
        private void FillAllotReceiptPropertys()
        {
            // Unlike the other entry forms, this method writes no header fields and does not clear
            // rows on the new path, so whatever rows the view holds go straight through the
            // match-or-delete loop.
            string eneityKey = "FEntity";

            //获取订单的所有行
            Entity ent = this.billView.Model.BusinessInfo.GetEntity(eneityKey);
            DynamicObjectCollection subentityCol = this.billView.Model.GetEntityDataObject(ent);
            JSONArray paramEntityCol = this.paramModel["FEntity"] as JSONArray;
            // Walks backwards so that deleting unmatched rows does not shift the indexes of rows
            // still to be visited.
            for (int i = subentityCol.Count - 1; i >= 0; i--)
            {
                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, i);
                long entryId = Convert.ToInt64(subentityCol[i]["Id"]);
                bool isdel = true;
                for (int j = 0; j < paramEntityCol.Count; j++)
                {
                    JSONObject paramEntity = paramEntityCol[j] as JSONObject;
                    long paramEntryId = Convert.ToInt64(GetParamValue(paramEntity, "FEntryId"));

                    if (entryId == paramEntryId)
                    {
                        // The lot is written through SetValue with the lot's FNumber value, while
                        // unit and stock are resolved by id.
                        this.SetValue("FLot", GetParamValue(paramEntity, "FLot", "FNumber"), i);
                        this.SetValue("FProduceDate", GetParamValue(paramEntity, "FProduceDate"), i);
                        this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), i);
                        this.SetValueById("FStockId", GetParamValue(paramEntity, "FStockId", "FStockId"), i);
                        this.SetValue("FRealQty", GetParamValue(paramEntity, "FRealQty"), i);
                        this.SetValue("FRecipePrice", GetParamValue(paramEntity, "FRecipePrice"), i);
                        this.SetValue("FTaxRate", GetParamValue(paramEntity, "FTaxRate"), i);

                        this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), i);



                        // The matched item is removed so that it is not appended again after the
                        // loop.
                        paramEntityCol.RemoveAt(j);
                        isdel = false;
                        break;
                    }

                }
                // A row left unmatched by any FEntryId is deleted.
                if (isdel)
                {
                    this.billView.Model.DeleteEntryRow(eneityKey, i);
                }
            }

            // The count is taken after the deletions, so appended rows start right after the
            // surviving rows.
            int currentCount = subentityCol.Count;
            if (paramEntityCol.Count > 0)
            {
                this.billView.Model.BatchCreateNewEntryRow(eneityKey, paramEntityCol.Count);
            }
            for (int i = 0; i < paramEntityCol.Count; i++)
            {
                JSONObject paramEntity = paramEntityCol[i] as JSONObject;

                int row = i + currentCount;

                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, row);
                this.SetValueById("FMaterialId", GetParamValue(paramEntity, "FMaterialId", "FMaterialId"), row);
                this.SetValue("FLot", GetParamValue(paramEntity, "FLot", "FNumber"), row);
                this.SetValue("FProduceDate", GetParamValue(paramEntity, "FProduceDate"), row);
                this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), row);
                this.SetValueById("FStockId", GetParamValue(paramEntity, "FStockId", "FStockId"), row);
                this.SetValue("FRealQty", GetParamValue(paramEntity, "FRealQty"), row);
                this.SetValue("FRecipePrice", GetParamValue(paramEntity, "FRecipePrice"), row);
                this.SetValue("FTaxRate", GetParamValue(paramEntity, "FTaxRate"), row);


                this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), row);
            }


        }
        /// <summary>
        /// 调拨申请单 "DE_SCMS_DRB"
        /// </summary>
        private void FillDrbPropertys()
        {
            // Header fields for a new bill are written first. The entry sync runs only when
            // FEntity is present and non-null, so a post without FEntity changes the header and
            // leaves every row alone.
            string eneityKey = "FEntity";
            // Bill type, stock org, owner and dept are set only for a new bill, whose default rows
            // are then cleared.
            if (!this.isModify)
            {
                this.SetValue("FBillTypeId", GetParamValue(paramModel, "FBillTypeId", "FBillTypeId"));
                this.SetValueByNumber("FStockOrgId", GetParamValue(paramModel, "FStockOrgId", "FNumber"));
                this.SetValueByNumber("FOwnerIdHead", GetParamValue(paramModel, "FOwnerIdHead", "FNumber"));
                this.SetValueById("FMRDeptId", GetParamValue(paramModel, "FMRDeptId", "FDeptId"));

                this.billView.Model.DeleteEntryData(eneityKey);
            }

            // The purchase org, create-from flag, return marks and reason are written on both
            // paths.
            this.SetValueById("FPurchaseOrgId", GetParamValue(paramModel, "FPurchaseOrgId", "FOrgId"));
            this.SetValue("FCreateFrom", GetParamValue(paramModel, "FCreateFrom"));
            this.SetValue("FReturnMarks", GetParamValue(paramModel, "FReturnMarks"));
            // The value is read from the key "FMRReson", whose object's "FEntryId" member is
            // written by id into FMRREASON.
            this.SetValueById("FMRREASON", GetParamValue(paramModel, "FMRReson", "FEntryId"));


            //获取订单的所有行
            if (paramModel.ContainsKey("FEntity") && paramModel["FEntity"] != null)
            {
                Entity ent = this.billView.Model.BusinessInfo.GetEntity(eneityKey);
                DynamicObjectCollection subentityCol = this.billView.Model.GetEntityDataObject(ent);
                JSONArray paramEntityCol = this.paramModel["FEntity"] as JSONArray;
                for (int i = subentityCol.Count - 1; i >= 0; i--)
                {
                    this.billView.Model.SetEntryCurrentRowIndex(eneityKey, i);
                    long entryId = Convert.ToInt64(subentityCol[i]["Id"]);
                    bool isdel = true;
                    for (int j = 0; j < paramEntityCol.Count; j++)
                    {
                        JSONObject paramEntity = paramEntityCol[j] as JSONObject;
                        long paramEntryId = Convert.ToInt64(GetParamValue(paramEntity, "FEntryId"));

                        if (entryId == paramEntryId)
                        {
                            this.SetValue("FLot", GetParamValue(paramEntity, "FLot", "FNumber"), i);
                            this.SetValue("FProduceDate", GetParamValue(paramEntity, "FProduceDate"), i);
                            this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), i);
                            this.SetValueById("FStockId", GetParamValue(paramEntity, "FStockId", "FStockId"), i);
                            // Matched rows also receive FReplenishQty. Appended rows get only
                            // FRMRealQty.
                            this.SetValue("FRMRealQty", GetParamValue(paramEntity, "FRMRealQty"), i);

                            this.SetValue("FReplenishQty", GetParamValue(paramEntity, "FReplenishQty"), i);
                            this.SetValue("FReturnPrice", GetParamValue(paramEntity, "FReturnPrice"), i);
                            this.SetValue("FTaxRate", GetParamValue(paramEntity, "FTaxRate"), i);

                            this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), i);



                            paramEntityCol.RemoveAt(j);
                            isdel = false;
                            break;
                        }

                    }
                    // Inside the block, unmatched stored rows are deleted just as in the other
                    // forms.
                    if (isdel)
                    {
                        this.billView.Model.DeleteEntryRow(eneityKey, i);
                    }
                }

                // Appended rows start after the surviving rows.
                int currentCount = subentityCol.Count;
                if (paramEntityCol.Count > 0)
                {
                    this.billView.Model.BatchCreateNewEntryRow(eneityKey, paramEntityCol.Count);
                }
                for (int i = 0; i < paramEntityCol.Count; i++)
                {
                    JSONObject paramEntity = paramEntityCol[i] as JSONObject;

                    int row = i + currentCount;

                    this.billView.Model.SetEntryCurrentRowIndex(eneityKey, row);
                    this.SetValueById("FMaterialId", GetParamValue(paramEntity, "FMaterialId", "FMaterialId"), row);
                    this.SetValue("FLot", GetParamValue(paramEntity, "FLot", "FNumber"), row);
                    this.SetValue("FProduceDate", GetParamValue(paramEntity, "FProduceDate"), row);
                    this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), row);
                    this.SetValueById("FStockId", GetParamValue(paramEntity, "FStockId", "FStockId"), row);
                    this.SetValue("FRMRealQty", GetParamValue(paramEntity, "FRMRealQty"), row);

                    this.SetValue("FReturnPrice", GetParamValue(paramEntity, "FReturnPrice"), row);
                    this.SetValue("FTaxRate", GetParamValue(paramEntity, "FTaxRate"), row);

                    this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), row);
                }

            }
        }

        /// <summary>
        /// A header-only template with no entry rows. Orgs and dept are written only when it is
        /// new, and every other field on both paths, each skipped when not sent.
        /// </summary>
        private void FillStockCountSchemeTemplatePropertys()
        {
            if (!this.isModify)
            {
                this.SetValueByNumber("FCreateOrgId", GetParamValue(paramModel, "FCreateOrgId", "FNumber"));
                this.SetValueByNumber("FUseOrgId", GetParamValue(paramModel, "FUseOrgId", "FNumber"));
                this.SetValueById("FDeptId", GetParamValue(paramModel, "FDeptId", "FDeptId"));

            }
            this.SetValue("FName", this.GetParamValue(paramModel, "FName"));
            this.SetValue("FTempletType", this.GetParamValue(paramModel, "FTempletType"));
            this.SetValue("FOWnerTypeID", this.GetParamValue(paramModel, "FOWnerTypeID"));
            // The owner is resolved by number, while stocks and materials are resolved by id. Each
            // From/To pair comes from two separate keys.
            this.SetValueByNumber("FOwnerId", GetParamValue(paramModel, "FOwnerId", "FNumber"));
            this.SetValueById("FStockId", GetParamValue(paramModel, "FStockId", "FStockId"));
            this.SetValueById("FStockIdTo", GetParamValue(paramModel, "FStockIdTo", "FStockId"));
            this.SetValue("FZeroStockInCount", this.GetParamValue(paramModel, "FZeroStockInCount"));
            this.SetValue("FAllowAddMaterial", this.GetParamValue(paramModel, "FAllowAddMaterial"));
            this.SetValue("FNotIncludeForbidMat", this.GetParamValue(paramModel, "FNotIncludeForbidMat"));
            this.SetValue("FCheckQtyDefault", this.GetParamValue(paramModel, "FCheckQtyDefault"));
            this.SetValue("FBackUpType", this.GetParamValue(paramModel, "FBackUpType"));
            this.SetValue("FBackUpDate", this.GetParamValue(paramModel, "FBackUpDate"));
            this.SetValueById("FMaterialId", GetParamValue(paramModel, "FMaterialId", "FMaterialId"));
            this.SetValueById("FMaterialIdTo", GetParamValue(paramModel, "FMaterialIdTo", "FMaterialId"));
            this.SetValue("FFilterString", this.GetParamValue(paramModel, "FFilterString"));
            this.SetValue("FFilterSetting", this.GetParamValue(paramModel, "FFilterSetting"));

        }

        /// <summary>
        /// 物料盘点
        /// </summary>
        private void FillStockCountInputPropertys()
        {
            // FBillEntry参数是必须的
            if (this.GetParamValue(paramModel, "FBillEntry") == null)
            {
                // Unlike the other forms, FBillEntry here is an object holding three arrays,
                // RemoveEntryIds, ModifyEntries and AddEntries, and all three must be present. A
                // missing one throws, and ExecuteService rethrows it instead of building an error
                // response.
                throw new ArgumentException("参数FBillEntry为必录项");
            }

            // RemoveEntryIds参数是必须的
            if (this.GetParamValue(paramModel, "FBillEntry", "RemoveEntryIds") == null)
            {
                throw new ArgumentException("参数FBillEntry.RemoveEntryIds为必录项");
            }

            // ModifyEntries参数是必须的
            if (this.GetParamValue(paramModel, "FBillEntry", "ModifyEntries") == null)
            {
                throw new ArgumentException("参数FBillEntry.ModifyEntries为必录项");
            }

            // AddEntries参数是必须的
            if (this.GetParamValue(paramModel, "FBillEntry", "AddEntries") == null)
            {
                throw new ArgumentException("参数FBillEntry.AddEntries为必录项");
            }

            string entityKey = "FBillEntry";
            // NoteHead参数不是必须的，值为空也不影响计算
            this.SetValue("FNoteHead", this.GetParamValue(paramModel, "FNoteHead"));
            Entity ent = this.billView.Model.BusinessInfo.GetEntity(entityKey);
            // The collection of the entry's rows. After the sort below, its indexes are used as
            // the model's row numbers.
            DynamicObjectCollection entryCol = this.billView.Model.GetEntityDataObject(ent);

            // 排序将分录按照Seq排序，是为了更接近手工盘点录入时的顺序
            entryCol.Sort(a => Convert.ToInt64(a["Seq"]), null);

            JSONObject paramEntryCol = this.GetParamValue(paramModel, "FBillEntry") as JSONObject;
            JSONArray paramRemoveEntryIds = this.GetParamValue(paramEntryCol, "RemoveEntryIds") as JSONArray;
            // A list copy in the sorted order, used only to find row indexes. Removing each found
            // row from both the list and the model keeps their indexes aligned. For example, with
            // Ids [11,12,13], removing 12 deletes index 1 and leaves [11,13] in both.
            List<DynamicObject> paramEntityCol = entryCol.ToList();
            for (int j = 0; j < paramRemoveEntryIds.Count; j++)
            {
                long paramEntryId = Convert.ToInt64(paramRemoveEntryIds[j]);

                int i = paramEntityCol.FindIndex(item => Convert.ToInt64(item["Id"]) == paramEntryId);
                // An Id that is not found is ignored without an error.
                if (i != -1)
                {
                    paramEntityCol.RemoveAt(i);
                    this.billView.Model.DeleteEntryRow(entityKey, i);
                }
            }

            JSONArray paramAddEntryCol = this.GetParamValue(paramEntryCol, "AddEntries") as JSONArray;
            // Additions run before modifications. Each added entry gets a new row created at index
            // j and is filled at that index.
            for (int j = 0; j < paramAddEntryCol.Count; j++)
            {
                int row = j;
                this.billView.Model.CreateNewEntryRow(ent, row);
                JSONObject paramEntity = paramAddEntryCol[j] as JSONObject;
                this.FillStockCountInputBillEntry(entityKey, paramEntity, row);
            }

            JSONArray paramModifyEntryCol = this.GetParamValue(paramEntryCol, "ModifyEntries") as JSONArray;
            // Runs after the removals and additions, and finds each target by scanning the live
            // entryCol for a matching Id. The index passed to the fill is therefore the row's
            // position after those changes.
            for (int j = 0; j < paramModifyEntryCol.Count; j++)
            {
                JSONObject paramEntity = paramModifyEntryCol[j] as JSONObject;
                long paramEntryId = Convert.ToInt64(this.GetParamValue(paramEntity, "FEntryId"));

                // 传入的标识有误的话将导致更新数据出错，所以还是需要校验
                if (paramEntryId > 0)
                {
                    for (int i = 0; i < entryCol.Count; i++)
                    {
                        long entryId = Convert.ToInt64(entryCol[i]["Id"]);

                        if (paramEntryId == entryId)
                        {
                            this.FillStockCountInputBillEntry(entityKey, paramEntity, i);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 物料盘点
        /// </summary>
        /// <param name="entityKey"></param>
        /// <param name="entity"></param>
        /// <param name="row"></param>
        private void FillStockCountInputBillEntry(string entityKey, JSONObject entity, int row)
        {
            // Writes one row of the entry. Every field goes through the null-skipping setters, so
            // a ModifyEntries item needs to carry only the fields that change.
            this.billView.Model.SetEntryCurrentRowIndex(entityKey, row);

            this.SetValueById("FMaterialId", GetParamValue(entity, "FMaterialId", "FMaterialId"), row);
            this.SetValue("FLot", GetParamValue(entity, "FLot", "FNumber"), row);
            this.SetValue("FProduceDate", GetParamValue(entity, "FProduceDate"), row);
            this.SetValueById("FUnitId", GetParamValue(entity, "FUnitId", "FUnitId"), row);
            this.SetValueById("FStockId", GetParamValue(entity, "FStockId", "FStockId"), row);
            // The first, second and process units are each resolved by id from the "FUnitId"
            // member of their own object.
            this.SetValueById("FFirstUnitId", GetParamValue(entity, "FFirstUnitId", "FUnitId"), row);
            this.SetValueById("FSecondUnitId", GetParamValue(entity, "FSecondUnitId", "FUnitId"), row);
            this.SetValueById("FProcessUnitId", GetParamValue(entity, "FProcessUnitId", "FUnitId"), row);
            if (GetParamValue(entity, "FFirstQty") != null)
            {
                this.SetValue("FFirstQty", 8, row);
            }
            // The sent FFirstQty is written here. When it is missing, the row's earlier value
            // remains.
            this.SetValue("FFirstQty", GetParamValue(entity, "FFirstQty"), row);
            this.SetValue("FSecondQty", GetParamValue(entity, "FSecondQty"), row);
            this.SetValue("FProcessQty", GetParamValue(entity, "FProcessQty"), row);
            // FCountQty is written last, after the unit and quantity fields.
            this.SetValue("FCountQty", GetParamValue(entity, "FCountQty"), row);

            this.SetValue("FAUXPROPID", this.GetAuxPropId(entity), row);
        }

        private void FillTransferDirectPropertys()
        {
            // The entry key is FBillEntry, but here it is an array of rows that goes through the
            // usual match, delete and append sync.
            string eneityKey = "FBillEntry";
            // Bill type, transfer business type, out org, create-from and dept are set only for a
            // new bill, whose default rows are then cleared.
            if (!this.isModify)
            {
                this.SetValue("FBillTypeId", GetParamValue(paramModel, "FBillTypeId", "FBillTypeId"));
                this.SetValue("FTransferBizType", GetParamValue(paramModel, "FTransferBizType"));
                this.SetValueByNumber("FStockOutOrgId", GetParamValue(paramModel, "FStockOutOrgId", "FNumber"));
                this.SetValue("FCreateFrom", GetParamValue(paramModel, "FCreateFrom"));
                this.SetValueById("FDeptId", GetParamValue(paramModel, "FDeptId", "FDeptId"));
                this.billView.Model.DeleteEntryData(eneityKey);
            }

            // The in stock org is written by number on both the new and the modify path.
            this.SetValueByNumber("FStockOrgId", GetParamValue(paramModel, "FStockOrgId", "FNumber"));
            //获取订单的所有行
            Entity ent = this.billView.Model.BusinessInfo.GetEntity(eneityKey);
            DynamicObjectCollection subentityCol = this.billView.Model.GetEntityDataObject(ent);
            JSONArray paramEntityCol = this.paramModel["FBillEntry"] as JSONArray;
            // Walks backwards so that deletions do not disturb the indexes still to be visited.
            for (int i = subentityCol.Count - 1; i >= 0; i--)
            {
                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, i);
                long entryId = Convert.ToInt64(subentityCol[i]["Id"]);
                bool isdel = true;
                for (int j = 0; j < paramEntityCol.Count; j++)
                {
                    JSONObject paramEntity = paramEntityCol[j] as JSONObject;
                    long paramEntryId = Convert.ToInt64(GetParamValue(paramEntity, "FEntryId"));

                    if (entryId == paramEntryId)
                    {
                        this.SetValue("FLot", GetParamValue(paramEntity, "FLot", "FNumber"), i);
                        this.SetValue("FProduceDate", GetParamValue(paramEntity, "FProduceDate"), i);
                        // The source and destination lots are both written by FNumber, and the
                        // source and destination stocks by id.
                        this.SetValue("FDestLot", GetParamValue(paramEntity, "FDestLot", "FNumber"), i);

                        this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), i);
                        this.SetValueById("FSrcStockId", GetParamValue(paramEntity, "FSrcStockId", "FStockId"), i);
                        this.SetValueById("FDestStockId", GetParamValue(paramEntity, "FDestStockId", "FStockId"), i);

                        this.SetValue("FQty", GetParamValue(paramEntity, "FQty"), i);


                        this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), i);


                        paramEntityCol.RemoveAt(j);
                        isdel = false;
                        break;
                    }

                }
                // A stored row without a matching FEntryId is deleted.
                if (isdel)
                {
                    this.billView.Model.DeleteEntryRow(eneityKey, i);
                }
            }

            // Sent rows not matched above are appended after the kept rows.
            int currentCount = subentityCol.Count;
            if (paramEntityCol.Count > 0)
            {
                this.billView.Model.BatchCreateNewEntryRow(eneityKey, paramEntityCol.Count);
            }
            for (int i = 0; i < paramEntityCol.Count; i++)
            {
                JSONObject paramEntity = paramEntityCol[i] as JSONObject;

                int row = i + currentCount;

                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, row);
                this.SetValueById("FMaterialId", GetParamValue(paramEntity, "FMaterialId", "FMaterialId"), row);
                this.SetValue("FLot", GetParamValue(paramEntity, "FLot", "FNumber"), row);
                this.SetValue("FProduceDate", GetParamValue(paramEntity, "FProduceDate"), row);
                this.SetValue("FDestLot", GetParamValue(paramEntity, "FDestLot", "FNumber"), row);
                this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), row);
                this.SetValueById("FSrcStockId", GetParamValue(paramEntity, "FSrcStockId", "FStockId"), row);
                this.SetValueById("FDestStockId", GetParamValue(paramEntity, "FDestStockId", "FStockId"), row);
                this.SetValue("FQty", GetParamValue(paramEntity, "FQty"), row);
                this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), row);
            }
        }

        /// <summary>
        /// 充值
        /// </summary>
        private void FillRechargeBillPropertys()
        {
            // A header-only bill. The org, dept, bill type and the fixed transaction status "00"
            // are written only when it is new.
            if (!this.isModify)
            {
                this.SetValueByNumber("FRechargeOrgId", GetParamValue(paramModel, "FRechargeOrgId", "FNumber"));
                this.SetValueById("FRechargeDeptId", GetParamValue(paramModel, "FRechargeDeptId", "FDeptId"));
                this.SetValue("FBillTypeId", GetParamValue(paramModel, "FBillTypeId", "FBillTypeId"));
                this.SetValue("FTransStatus", "00");
            }

            this.SetValue("FRechargeAmount", GetParamValue(paramModel, "FRechargeAmount"));
            // The same PayType value is written by id into FPayMode and also decides the online
            // check below.
            this.SetValueById("FPayMode", GetParamValue(paramModel, "PayType"));

            this.SetValueById("FSettleTypeId", GetParamValue(paramModel, "SettleTypeId"));
            // When OnlinePayHelper reports the PayType as online, FRechargeType is set to the
            // online constant. Otherwise FRechargeType keeps its existing value.
            if (OnlinePayHelper.IsOnlinePay(Convert.ToString(GetParamValue(paramModel, "PayType"))))
            {
                this.SetValueById("FRechargeType", RechargeTypeOnline);
            }
            // The account type is written to row 0, the same as the default row of the header
            // setters.
            this.SetValue("FChargeAccType", GetParamValue(paramModel, "FChargeAccType"), 0);
        }
        /// <summary>
        /// 提现
        /// </summary>
        private void FillWithdrawCashPropertys()
        {
            // A header-only bill. The org, dept and bill type are written only when it is new.
            if (!this.isModify)
            {
                this.SetValueByNumber("FWithdrawCashOrgId", GetParamValue(paramModel, "FWithdrawCashOrgId", "FNumber"));
                this.SetValueById("FWithdrawCashDeptId", GetParamValue(paramModel, "FWithdrawCashDeptId", "FDeptId"));
                this.SetValue("FBillTypeId", GetParamValue(paramModel, "FBillTypeId", "FBillTypeId"));
            }

            // Amount, bank number and card owner name are written on both paths, each skipped when
            // not sent.
            this.SetValue("FWithdrawAmount", GetParamValue(paramModel, "FWithdrawAmount"));
            this.SetValue("FWithdrawBankNum", GetParamValue(paramModel, "FWithdrawBankNum"));
            this.SetValue("FCardOwnerName", GetParamValue(paramModel, "FCardOwnerName"));

            this.SetValue("FDrawCashAccType", GetParamValue(paramModel, "FDrawCashAccType"), 0);
        }

        /// <summary>
        /// 报损单
        /// </summary>
        private void FillDamageOutStockPropertys()
        {
            // Uses the usual entry sync over FEntity. Bill type and stock org are set only for a
            // new bill, whose default rows are cleared first.
            string eneityKey = "FEntity";
            if (!this.isModify)
            {
                this.SetValue("FBillTypeId", GetParamValue(paramModel, "FBillTypeId", "FBillTypeId"));
                this.SetValueByNumber("FStockOrgId", GetParamValue(paramModel, "FStockOrgId", "FNumber"));
                this.billView.Model.DeleteEntryData(eneityKey);
            }

            // Dept and note are written on both the new and the modify path.
            this.SetValueById("FDeptId", GetParamValue(paramModel, "FDeptId", "FDeptId"));
            this.SetValue("FNote", GetParamValue(paramModel, "FNote"));

            //获取订单的所有行
            Entity ent = this.billView.Model.BusinessInfo.GetEntity(eneityKey);
            DynamicObjectCollection subentityCol = this.billView.Model.GetEntityDataObject(ent);
            JSONArray paramEntityCol = this.paramModel["FEntity"] as JSONArray;
            // Walks backwards so that deletions keep the remaining indexes valid.
            for (int i = subentityCol.Count - 1; i >= 0; i--)
            {
                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, i);
                long entryId = Convert.ToInt64(subentityCol[i]["Id"]);
                bool isdel = true;
                for (int j = 0; j < paramEntityCol.Count; j++)
                {
                    JSONObject paramEntity = paramEntityCol[j] as JSONObject;
                    long paramEntryId = Convert.ToInt64(GetParamValue(paramEntity, "FEntryId"));

                    if (entryId == paramEntryId)
                    {
                        this.SetValue("FLot", GetParamValue(paramEntity, "FLot", "FNumber"), i);
                        this.SetValue("FProduceDate", GetParamValue(paramEntity, "FProduceDate"), i);
                        this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), i);
                        this.SetValueById("FStockId", GetParamValue(paramEntity, "FStockId", "FStockId"), i);
                        this.SetValue("FQty", GetParamValue(paramEntity, "FQty"), i);


                        this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), i);


                        paramEntityCol.RemoveAt(j);
                        isdel = false;
                        break;
                    }

                }
                // An unmatched stored row is removed.
                if (isdel)
                {
                    this.billView.Model.DeleteEntryRow(eneityKey, i);
                }
            }

            // Leftover sent rows are appended after the kept rows.
            int currentCount = subentityCol.Count;
            if (paramEntityCol.Count > 0)
            {
                this.billView.Model.BatchCreateNewEntryRow(eneityKey, paramEntityCol.Count);
            }
            for (int i = 0; i < paramEntityCol.Count; i++)
            {
                JSONObject paramEntity = paramEntityCol[i] as JSONObject;

                int row = i + currentCount;

                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, row);
                this.SetValueById("FMaterialId", GetParamValue(paramEntity, "FMaterialId", "FMaterialId"), row);
                this.SetValue("FLot", GetParamValue(paramEntity, "FLot", "FNumber"), row);
                this.SetValue("FProduceDate", GetParamValue(paramEntity, "FProduceDate"), row);
                this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), row);
                this.SetValueById("FStockId", GetParamValue(paramEntity, "FStockId", "FStockId"), row);

                this.SetValue("FQty", GetParamValue(paramEntity, "FQty"), row);

                this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), row);
            }
        }

        private void FillInStockPropertys()
        {
            // Uses the same sync over FInStockEntry. Bill type, stock org and dept, and demand org
            // are set only for a new bill, whose default rows are cleared first.
            string eneityKey = "FInStockEntry";
            if (!this.isModify)
            {
                this.SetValue("FBillTypeId", GetParamValue(paramModel, "FBillTypeId", "FBillTypeId"));
                this.SetValueByNumber("FStockOrgId", GetParamValue(paramModel, "FStockOrgId", "FNumber"));
                this.SetValueById("FStockDeptId", GetParamValue(paramModel, "FStockDeptId", "FDeptId"));
                this.SetValueByNumber("FDemandOrgId", GetParamValue(paramModel, "FDemandOrgId", "FNumber"));
                this.billView.Model.DeleteEntryData(eneityKey);
            }

            // The purchase org, supplier and tax flag are written by id on both paths.
            this.SetValueById("FPurchaseOrgId", GetParamValue(paramModel, "FPurchaseOrgId", "FOrgId"));
            this.SetValueById("FSupplierId", GetParamValue(paramModel, "FSupplierId", "FSupplierId"));
            this.SetValueById("FIsIncludedTax", GetParamValue(paramModel, "FIsIncludedTax"));

            //获取订单的所有行
            Entity ent = this.billView.Model.BusinessInfo.GetEntity(eneityKey);
            DynamicObjectCollection subentityCol = this.billView.Model.GetEntityDataObject(ent);
            JSONArray paramEntityCol = this.paramModel["FInStockEntry"] as JSONArray;
            // Walks backwards so that DeleteEntryRow does not shift the rows still to be visited.
            for (int i = subentityCol.Count - 1; i >= 0; i--)
            {
                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, i);
                long entryId = Convert.ToInt64(subentityCol[i]["Id"]);
                bool isdel = true;
                for (int j = 0; j < paramEntityCol.Count; j++)
                {
                    JSONObject paramEntity = paramEntityCol[j] as JSONObject;
                    long paramEntryId = Convert.ToInt64(GetParamValue(paramEntity, "FEntryId"));

                    if (entryId == paramEntryId)
                    {
                        this.SetValue("FLot", GetParamValue(paramEntity, "FLot", "FNumber"), i);
                        this.SetValue("FProduceDate", GetParamValue(paramEntity, "FProduceDate"), i);
                        this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), i);
                        this.SetValueById("FPriceUnitId", GetParamValue(paramEntity, "FPriceUnitId", "FUnitId"), i);
                        this.SetValueById("FStockId", GetParamValue(paramEntity, "FStockId", "FStockId"), i);
                        this.SetValue("FRealQty", GetParamValue(paramEntity, "FRealQty"), i);

                        this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), i);
                        // Tax price, price and entry tax rate are all written when sent, each
                        // followed by its own field update.
                        this.SetValue("FTaxPrice", GetParamValue(paramEntity, "FTaxPrice"), i);
                        this.SetValue("FPrice", GetParamValue(paramEntity, "FPrice"), i);
                        this.SetValue("FEntryTaxRate", GetParamValue(paramEntity, "FEntryTaxRate"), i);


                        paramEntityCol.RemoveAt(j);
                        isdel = false;
                        break;
                    }

                }
                // A stored row with no matching FEntryId is deleted.
                if (isdel)
                {
                    this.billView.Model.DeleteEntryRow(eneityKey, i);
                }
            }

            // Leftover sent rows are appended after the surviving rows.
            int currentCount = subentityCol.Count;
            if (paramEntityCol.Count > 0)
            {
                this.billView.Model.BatchCreateNewEntryRow(eneityKey, paramEntityCol.Count);
            }
            for (int i = 0; i < paramEntityCol.Count; i++)
            {
                JSONObject paramEntity = paramEntityCol[i] as JSONObject;

                int row = i + currentCount;

                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, row);
                this.SetValueById("FMaterialId", GetParamValue(paramEntity, "FMaterialId", "FMaterialId"), row);
                this.SetValue("FLot", GetParamValue(paramEntity, "FLot", "FNumber"), row);
                this.SetValue("FProduceDate", GetParamValue(paramEntity, "FProduceDate"), row);
                this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), row);
                this.SetValueById("FPriceUnitId", GetParamValue(paramEntity, "FPriceUnitId", "FUnitId"), row);
                this.SetValueById("FStockId", GetParamValue(paramEntity, "FStockId", "FStockId"), row);
                this.SetValue("FRealQty", GetParamValue(paramEntity, "FRealQty"), row);
                this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), row);
                this.SetValue("FTaxPrice", GetParamValue(paramEntity, "FTaxPrice"), row);
                this.SetValue("FPrice", GetParamValue(paramEntity, "FPrice"), row);
                this.SetValue("FEntryTaxRate", GetParamValue(paramEntity, "FEntryTaxRate"), row);


            }

        }

        /// <summary>
        /// 退料单
        /// </summary>
        private void FillMRBPropertys()
        {
            // Uses the same sync over FPURMRBEntry. Bill type, stock org, require org, owner and
            // dept are set only for a new bill, whose default rows are then cleared.
            string eneityKey = "FPURMRBEntry";
            if (!this.isModify)
            {
                this.SetValue("FBillTypeId", GetParamValue(paramModel, "FBillTypeId", "FBillTypeId"));
                this.SetValueByNumber("FStockOrgId", GetParamValue(paramModel, "FStockOrgId", "FNumber"));

                this.SetValueByNumber("FRequireOrgId", GetParamValue(paramModel, "FRequireOrgId", "FNumber"));
                this.SetValueByNumber("FOwnerIdHead", GetParamValue(paramModel, "FOwnerIdHead", "FNumber"));
                this.SetValueById("FMRDeptId", GetParamValue(paramModel, "FMRDeptId", "FDeptId"));

                this.billView.Model.DeleteEntryData(eneityKey);
            }

            // The purchase org, supplier and tax flag are written by id on both paths.
            this.SetValueById("FPurchaseOrgId", GetParamValue(paramModel, "FPurchaseOrgId", "FOrgId"));
            this.SetValueById("FSupplierId", GetParamValue(paramModel, "FSupplierId", "FSupplierId"));
            this.SetValueById("FIsIncludedTax", GetParamValue(paramModel, "FIsIncludedTax"));

            //获取订单的所有行
            Entity ent = this.billView.Model.BusinessInfo.GetEntity(eneityKey);
            DynamicObjectCollection subentityCol = this.billView.Model.GetEntityDataObject(ent);
            JSONArray paramEntityCol = this.paramModel["FPURMRBEntry"] as JSONArray;
            //遍历删除已经不存在的行
            for (int i = subentityCol.Count - 1; i >= 0; i--)
            {
                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, i);
                long entryId = Convert.ToInt64(subentityCol[i]["Id"]);
                bool isdel = true;
                for (int j = 0; j < paramEntityCol.Count; j++)
                {
                    JSONObject paramEntity = paramEntityCol[j] as JSONObject;
                    // A sent row without FEntryId converts to 0 and stays in the array to be
                    // appended.
                    long paramEntryId = Convert.ToInt64(GetParamValue(paramEntity, "FEntryId"));

                    if (entryId == paramEntryId)
                    {
                        this.SetValue("FLot", GetParamValue(paramEntity, "FLot", "FNumber"), i);
                        this.SetValue("FProduceDate", GetParamValue(paramEntity, "FProduceDate"), i);
                        this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), i);
                        this.SetValueById("FPriceUnitId", GetParamValue(paramEntity, "FPriceUnitId", "FUnitId"), i);
                        this.SetValueById("FStockId", GetParamValue(paramEntity, "FStockId", "FStockId"), i);

                        // The returned quantity goes into FRMRealQty on both matched and appended
                        // rows.
                        this.SetValue("FRMRealQty", GetParamValue(paramEntity, "FRMRealQty"), i);


                        this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), i);
                        this.SetValue("FTaxPrice", GetParamValue(paramEntity, "FTaxPrice"), i);
                        this.SetValue("FPrice", GetParamValue(paramEntity, "FPrice"), i);
                        this.SetValue("FEntryTaxRate", GetParamValue(paramEntity, "FEntryTaxRate"), i);

                        paramEntityCol.RemoveAt(j);
                        isdel = false;

                        break;
                    }

                }
                // An unmatched stored row is deleted.
                if (isdel)
                {
                    this.billView.Model.DeleteEntryRow(eneityKey, i);
                }

            }

            // The count is taken after the deletions, so new rows start right after the kept ones.
            int currentCount = subentityCol.Count;
            //如果相应中还有剩余，则说明存在新添加的物料，则添加这些行
            if (paramEntityCol.Count > 0)
            {
                this.billView.Model.BatchCreateNewEntryRow(eneityKey, paramEntityCol.Count);
            }
            //遍历剩余的物料 并添加到对应的行当中
            for (int i = 0; i < paramEntityCol.Count; i++)
            {
                JSONObject paramEntity = paramEntityCol[i] as JSONObject;

                int row = i + currentCount;

                this.billView.Model.SetEntryCurrentRowIndex(eneityKey, row);
                this.SetValueById("FMaterialId", GetParamValue(paramEntity, "FMaterialId", "FMaterialId"), row);
                this.SetValue("FLot", GetParamValue(paramEntity, "FLot", "FNumber"), row);
                this.SetValue("FProduceDate", GetParamValue(paramEntity, "FProduceDate"), row);
                this.SetValueById("FUnitId", GetParamValue(paramEntity, "FUnitId", "FUnitId"), row);
                this.SetValueById("FPriceUnitId", GetParamValue(paramEntity, "FPriceUnitId", "FUnitId"), row);
                this.SetValueById("FStockId", GetParamValue(paramEntity, "FStockId", "FStockId"), row);
                this.SetValue("FRMRealQty", GetParamValue(paramEntity, "FRMRealQty"), row);

                this.SetValue("FAUXPROPID", this.GetAuxPropId(paramEntity), row);

                this.SetValue("FTaxPrice", GetParamValue(paramEntity, "FTaxPrice"), row);
                this.SetValue("FPrice", GetParamValue(paramEntity, "FPrice"), row);
                this.SetValue("FEntryTaxRate", GetParamValue(paramEntity, "FEntryTaxRate"), row);
            }

        }
        #region 销售政策
        /// <summary>
        /// 添加销售政策分录
        /// </summary>
        /// <param name="paramEntity"></param>
        /// <param name="entryRow"></param>
        private void SetSaleSchemeEntity(JSONObject paramEntity, DynamicObject entryRow)
        {
            // FDiscEntry is a sub-entry under one row of the main entry, and its rows are reached
            // through that row's data object.
            JSONArray schemeEntries = this.GetParamValue(paramEntity, "FDiscEntry") as JSONArray;
            EntryEntity schemeEntity = this.billView.BusinessInfo.GetEntryEntity("FDiscEntry");
            // 先尝试删除所有现有（默认）的销售政策分录，然后插入传入的销售政策信息
            DynamicObjectCollection schemeEntryCol = schemeEntity.DynamicProperty.GetValue(entryRow) as DynamicObjectCollection;
            // The existing sub-rows are always cleared, even when nothing is sent, so a row
            // without FDiscEntry ends with no sales scheme rows.
            schemeEntryCol.Clear();
            if (schemeEntries != null && schemeEntries.Count > 0)
            {
                for (int i = 0; i < schemeEntries.Count; i++)
                {
                    // Each sub-row is created at index i and then filled through
                    // schemeEntryCol[i]. The assignments write straight into the data object, so
                    // no field update service runs for these fields.
                    this.billView.Model.CreateNewEntryRow(entryRow, (SubEntryEntity)schemeEntity, i);
                    JSONObject schemeParamEntity = schemeEntries[i] as JSONObject;
                    schemeEntryCol[i]["SchemeId"] = GetParamValue(schemeParamEntity, "FSchemeId");
                    schemeEntryCol[i]["SchemeEntryId"] = GetParamValue(schemeParamEntity, "FSchemeEntryId");
                    schemeEntryCol[i]["SchemeNo"] = GetParamValue(schemeParamEntity, "FSchemeNumber");
                    schemeEntryCol[i]["SchemeType"] = GetParamValue(schemeParamEntity, "FSchemeType");
                    // The set menu fields are copied only when the FSetMenuName key exists. The
                    // unit is read from the "FUnitId" member of FSetMenuUnitId.
                    if (schemeParamEntity.ContainsKey("FSetMenuName"))
                    {
                        schemeEntryCol[i]["SetMenuName"] = GetParamValue(schemeParamEntity, "FSetMenuName");
                        schemeEntryCol[i]["SetMenuUnitId_Id"] = GetParamValue(schemeParamEntity, "FSetMenuUnitId", "FUnitId");
                        schemeEntryCol[i]["SetMenuPicture"] = GetParamValue(schemeParamEntity, "FSetMenuPicture");
                        schemeEntryCol[i]["SetMenuPrice"] = GetParamValue(schemeParamEntity, "FSetMenuPrice");
                        schemeEntryCol[i]["SetMenuReqQty"] = GetParamValue(schemeParamEntity, "FSetMenuReqQty");
                    }

                }
            }

        }
        #endregion
        #region 施工宝（暂时用的服务类费用）
        /// <summary>
        /// 获取服务类费用
        /// </summary>
        /// <param name="paramEntity"></param>
        /// <param name="parentMaterialId"></param>
        private JSONArray GetParamPresents(JSONObject paramEntity, string parentMaterialId = "")
        {
            // Returns an empty array when the row has no FPresents, so callers can always AddRange
            // the result.
            JSONArray presentParams = new JSONArray();
            // A blank parent id is replaced by a fresh GUID, so the returned presents still share
            // one parent key.
            if (string.IsNullOrEmpty(parentMaterialId))
            {
                parentMaterialId = Guid.NewGuid().ToString();
            }
            JSONArray pCol = paramEntity.Get("FPresents") as JSONArray;
            if (pCol != null)
            {
                presentParams.AddRange(
                    pCol.Select(p =>
                    {
                        // The cast does not copy anything. FParentMaterialId is added to the same
                        // JSON objects that sit in the request's FPresents array.
                        JSONObject newPresent = p as JSONObject;
                        newPresent.Add("FParentMaterialId", parentMaterialId);
                        return newPresent;
                    }).ToList()
                    );
            }
            return presentParams;
        }
        #endregion
        #region 分录支付
        /// <summary>
        /// 申请单分录支付
        /// </summary>
        private void SetApplyGoolsPayments()
        {
            // Only the request bill calls this, as the last step of its fill.
            string eneityKey = "FPaymentEntity";
            // Convert.ToBoolean(null) is false, so a missing FIsSetPayment leaves the payment
            // entry and FIsPayment untouched.
            bool isPayment = Convert.ToBoolean(this.GetParamValue(paramModel, "FIsSetPayment"));
            if (isPayment)
            {
                this.SetValue("FIsPayment", true, 0);
                JSONArray paymentEntry = new JSONArray();
                // Without FPaymentEntity, the empty array means the online rows are kept and
                // nothing is appended.
                if (this.GetParamValue(paramModel, "FPaymentEntity") != null)
                {
                    paymentEntry = this.GetParamValue(paramModel, "FPaymentEntity") as JSONArray;
                }

                //获取支付分录
                Entity ent = this.billView.Model.BusinessInfo.GetEntity(eneityKey);
                DynamicObjectCollection subentityCol = this.billView.Model.GetEntityDataObject(ent);
                //删除所有非在线支付的分录
                for (int i = subentityCol.Count - 1; i >= 0; i--)
                {
                    int payType = Convert.ToInt32((subentityCol[i]["FPayMode"]));
                    if (!OnlinePayHelper.IsOnlinePay((PayType)payType))
                    {
                        this.billView.Model.DeleteEntryRow(eneityKey, i);
                    }
                }

                //追加传入的分录
                int currentCount = subentityCol.Count;
                if (paymentEntry.Count > 0)
                {
                    this.billView.Model.BatchCreateNewEntryRow(eneityKey, paymentEntry.Count);
                }
                for (int i = 0; i < paymentEntry.Count; i++)
                {
                    JSONObject entity = paymentEntry[i] as JSONObject;

                    int row = i + currentCount;

                    this.billView.Model.SetEntryCurrentRowIndex(eneityKey, row);
                    this.SetValue("FPaymentAmount", GetParamValue(entity, "FPaymentAmount"), row);
                    this.SetValue("FUsePoint", GetParamValue(entity, "FUsePoint"), row);
                    // The receipt org is taken from the sent FAccountDeductionOrgId, and
                    // FPaymentType is written into FPayMode through SetValue rather than by id.
                    this.SetValueById("FReceiptOrgId", GetParamValue(entity, "FAccountDeductionOrgId"), row);
                    this.SetValueById("FSettleTypeId", GetParamValue(entity, "FSettleTypeId"), row);
                    this.SetValue("FPayMode", GetParamValue(entity, "FPaymentType"), row);
                }
            }
        }
        #endregion
        /// <summary>
        /// 保存
        /// </summary>
        private JSONObject Save(OperateOption saveOption, string numberKey)
        {
            // 修改时Id不会被修改，所以在此更改FormId
            Form form = this.billView.BillBusinessInfo.GetForm();
            // Skipped when the form defines no FormId property.
            if (form.FormIdDynamicProperty != null)
            {
                form.FormIdDynamicProperty.SetValue(this.billView.Model.DataObject, form.Id);
            }
            // Saves the model's data object directly with the "Save" operation and the options
            // built from the post, using the request's Context.
            IOperationResult result = BusinessDataServiceHelper.Save(this.Context, this.billView.BillBusinessInfo, this.billView.Model.DataObject, saveOption, "Save");
            if (result.IsSuccess)
            {
                // The first saved entity supplies the id and the number. If none is returned, the
                // response still reports success with id 0 and an empty number.
                DynamicObject savedBill = result.SuccessDataEnity.FirstOrDefault<DynamicObject>();

                long id = 0;
                string number = "";
                if (savedBill != null)
                {
                    id = Convert.ToInt64(savedBill["Id"]);
                    // numberKey comes from FillPropertys, so templates read "Number" and bills
                    // read "BillNo".
                    number = savedBill[numberKey].ToString();
                }
                //成功了
                return this.WrapSuccess(id, number);
            }
            else
            {
                // Errors are reported in order of preference: first every validation error with
                // its row index, then the interaction context's simple message, and last the fixed
                // "保存失败" text, each of the latter two with row index -1.
                if (result.ValidationErrors.Count > 0)
                {
                    SaveErrorResult[] saveErrors = result.ValidationErrors.Select<ValidationErrorInfo, SaveErrorResult>(item => new SaveErrorResult(item.Message, item.RowIndex)).ToArray<SaveErrorResult>();
                    return this.WrapError(saveErrors);
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(result.InteractionContext.SimpleMessage))
                    {
                        return this.WrapError(new SaveErrorResult[]{
                        new SaveErrorResult(result.InteractionContext.SimpleMessage,-1)});
                    }
                    else
                    {
                        return this.WrapError(new SaveErrorResult[]{
                    new SaveErrorResult("保存失败",-1)});
                    }
                }
            }
        }


        #region 共用
        private JSONObject WrapSuccess(long id, string number)
        {
            // Builds {Result:{Id, Number, ResponseStatus:{Errors:[], IsSuccess:true, MsgCode:0,
            // SuccessMessages:[], SuccessEntitys:[{Id, Number, DIndex:0}]}, NeedReturnData:[]}},
            // so the id and number appear both at the top and inside the single success entity.
            JSONObject subProp = new JSONObject();
            subProp.Add("Id", id);
            subProp.Add("Number", number);
            subProp.Add("DIndex", 0);

            JSONArray suEntitys = new JSONArray();
            suEntitys.Add(subProp);
            JSONObject responseStatus = new JSONObject();
            responseStatus.Add("Errors", new JSONArray());
            responseStatus.Add("IsSuccess", true);
            responseStatus.Add("MsgCode", 0);
            responseStatus.Add("SuccessMessages", new JSONArray());
            responseStatus.Add("SuccessEntitys", suEntitys);

            JSONObject suResult = new JSONObject();
            suResult.Add("Id", id);
            suResult.Add("Number", number);
            suResult.Add("ResponseStatus", responseStatus);
            suResult.Add("NeedReturnData", new JSONArray());

            JSONObject result = new JSONObject();
            result.Add("Result", suResult);

            return result;
        }
        private JSONObject WrapError(SaveErrorResult[] saveErrors)
        {
            // Produces one error object per SaveErrorResult, with DIndex 0 and an empty FieldName.
            // An empty input still gives IsSuccess false with an empty Errors list.
            JSONArray errorRows = new JSONArray();

            foreach (SaveErrorResult saveError in saveErrors)
            {
                JSONObject subProp = new JSONObject();
                subProp.Add("DIndex", 0);
                subProp.Add("FieldName", "");
                subProp.Add("Message", saveError.Message);
                subProp.Add("RowIndex", saveError.RowIndex);
                errorRows.Add(subProp);
            }
            JSONObject responseStatus = new JSONObject();
            responseStatus.Add("Errors", errorRows);
            responseStatus.Add("IsSuccess", false);
            responseStatus.Add("MsgCode", 0);
            responseStatus.Add("SuccessMessages", new JSONArray());
            responseStatus.Add("SuccessEntitys", new JSONArray());
            // The error result carries ErrorCode 500 and has no Id or Number members, unlike the
            // success shape.
            responseStatus.Add("ErrorCode", 500);

            JSONObject erResult = new JSONObject();
            erResult.Add("ResponseStatus", responseStatus);

            JSONObject result = new JSONObject();
            result.Add("Result", erResult);

            return result;
        }
        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="row"></param>
        private void SetValue(string key, object value, int row = 0)
        {
            // Null means "not sent", so a null value leaves the field unchanged and the client
            // cannot clear a field by sending null. After each write, the field update service
            // runs for that key and row, so writes happen one field at a time in call order.
            if (value != null)
            {
                dynamicFormView.UpdateValue(key, row, value);
                ((IDynamicFormView)dynamicFormView).InvokeFieldUpdateService(key, row);
            }
        }
        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="row"></param>
        private void SetValueByNumber(string key, object value, int row = 0)
        {
            if (value != null)
            {
                // The value is converted to a string and used as the item's number.
                dynamicFormView.SetItemValueByNumber(key, value.ToString(), row);
                ((IDynamicFormView)dynamicFormView).InvokeFieldUpdateService(key, row);
            }
        }
        private void SetValueById(string key, object value, int row = 0)
        {
            if (value != null)
            {
                // The value is passed unchanged as the item's id, then the field update service
                // runs for the key and row as in SetValue.
                dynamicFormView.SetItemValueByID(key, value, row);
                ((IDynamicFormView)dynamicFormView).InvokeFieldUpdateService(key, row);
            }
        }

        /// <summary>
        /// 获取值
        /// </summary>
        /// <param name="param"></param>
        /// <param name="topKey"></param>
        /// <param name="subKey"></param>
        /// <returns></returns>
        private object GetParamValue(JSONObject param, string topKey, string subKey = "")
        {
            // 获取传入参数
            if (param.ContainsKey(topKey))
            {
                // With a sub-key, topKey must hold a JSON object, and the result is that object's
                // member. For example, {"FUnitId":{"FUnitId":10}} read with ("FUnitId","FUnitId")
                // returns 10.
                if (subKey != "")
                {
                    return param.GetJSONObject(topKey).Get(subKey);
                }
                else
                {
                    return param.Get(topKey);
                }
            }
            // A missing top key returns null, which every setter treats as "leave the field
            // alone".
            return null;
        }
        /// <summary>
        /// 创建动态视图
        /// </summary>
        /// <param name="formId">表单标识</param>
        /// <returns>返回视图</returns>
        private IBillView CreateView(string formId)
        {
            // Loads the form's metadata with the given form id and takes the form from its
            // business info.
            FormMetadata meta = MetaDataServiceHelper.Load(this.Context, formId, true) as FormMetadata;
            Form form = meta.BusinessInfo.GetForm();
            // 反射出ImportBillView实例，这个类不是web项目，不能被直接new
            Type formType = Type.GetType("Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web");
            // If the type name cannot be resolved, Type.GetType returns null and
            // Activator.CreateInstance throws, so the request fails before any bill is touched.
            IDynamicFormViewService billView = (IDynamicFormViewService)Activator.CreateInstance(formType);
            BillOpenParameter openParam = this.CreateOpenParameter(meta);
            IResourceServiceProvider provider = form.GetFormServiceProvider(false);
            // The view is initialized with the add-new open parameter and the form's service
            // provider. ModifyBill can later switch it to edit mode.
            billView.Initialize(openParam, provider);
            return billView as IBillView;
        }

        /// <summary>
        /// 构建打开参数
        /// </summary>
        /// <returns>返回打开参数</returns>
        private BillOpenParameter CreateOpenParameter(FormMetadata meta)
        {
            Form form = meta.BusinessInfo.GetForm();
            // The parameter is built from the form id and the metadata's layout id.
            BillOpenParameter openParam = new BillOpenParameter(form.Id, meta.GetLayoutInfo().Id);
            openParam.Context = this.Context;
            openParam.ServiceName = form.FormServiceName;
            // Every view gets a new GUID page id, so two requests never share a page.
            openParam.PageId = Guid.NewGuid().ToString();
            openParam.FormMetaData = meta;
            // The view always opens as a new bill with no primary key. Editing an existing bill
            // happens afterwards in ModifyBill.
            openParam.Status = Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW;
            openParam.PkValue = null;
            openParam.CreateFrom = Kingdee.BOS.Core.Metadata.CreateFrom.Default;
            openParam.GroupId = "";
            openParam.ParentId = 0;
            openParam.DefaultBillTypeId = "";
            openParam.DefaultBusinessFlowId = "";
            // The custom parameter ShowConfirmDialogWhenChangeOrg is set to false for this view.
            openParam.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);

            // 调用插件PreOpenForm方法，插件可以在这里赋值CreateFrom、BaseDataFieldKey等值，这会影响到插件其他事件中的逻辑
            var plugIns = form.CreateFormPlugIns();
            // The plug-in list is created once, stored in the open parameter, and given
            // PreOpenForm before Initialize runs, so later plug-in events see the values set
            // there.
            openParam.SetCustomParameter(FormConst.PlugIns, plugIns);
            PreOpenFormEventArgs args = new PreOpenFormEventArgs(this.Context, openParam);
            foreach (var plugIn in plugIns)
            {
                plugIn.PreOpenForm(args);
            }
            return openParam;
        }
        /// <summary>
        /// 将视图的Model设置成可修改的Model
        /// </summary>
        /// <param name="pkValue"></param>
        private void ModifyBill(string pkValue)
        {
            // Must run after CreateView and before any fill method, because it replaces the
            // new-bill model with the stored bill.
            this.billView.OpenParameter.Status = Kingdee.BOS.Core.Metadata.OperationStatus.EDIT;
            // 普通新增
            this.billView.OpenParameter.CreateFrom = Kingdee.BOS.Core.Metadata.CreateFrom.Default;
            // The key is passed as the string taken from FId.
            this.billView.OpenParameter.PkValue = pkValue;

            // 为了触发SetServiceOrgResult函数时能获取业务类型参数
            this.billView.OpenParameter.DefaultBillTypeId = string.Empty;

            // 重新加载模型数据--需要在OpenParameter中设置参数后加载数据，因为修改和新增的界面内容是不一样的
            ((IDynamicFormViewService)this.billView).LoadData();
        }

        private void SetOperateOption(OperateOption option, JSONObject sourceObj)
        {
            // A null option leaves nothing to configure.
            if (option == null)
            {
                return;
            }

            // 忽略保存时的警告
            option.SetIgnoreWarning(true);
            // Warnings are ignored and confirmation info is suppressed for every call, with or
            // without a source object.
            option.SetNotShowConfirmInfo(true);
            // 当来自手机端时才进入以下逻辑
            if (sourceObj == null)
            {
                // ExecuteService always passes the parsed post here, so from that caller this
                // return is not reached and the interaction flags below are always processed.
                return;
            }

            // 忽略交互信息
            option.SetIgnoreInteractionFlag(true);
            // The key is read as spelled here, "InterationFlags", from the top-level post rather
            // than from Model.
            string interationFlags = sourceObj.GetString("InterationFlags");
            if (!string.IsNullOrWhiteSpace(interationFlags))
            {
                // 添加手机端返回的交互标识
                string[] flags = interationFlags.Split(';');
                foreach (string flag in flags)
                {
                    option.AddInteractionFlag(flag);
                }
            }
        }
        #endregion

    }
}
