/*
 * Adds checks and shortcuts to the guest card list. Before status-changing operations, it loads
 * the selected cards and cancels the operation if any card has DocumentStatus E. For unaudit, it
 * also cancels if a card has journal records. Toolbar clicks open related lists filtered by the
 * selected card ids, a dispatch form, a batch dispatch form given the permitted organizations, or
 * a batch store popup; in the popup's callback the cards are pushed with the default rule, each
 * stored-card bill is saved, coupons are issued, messages are queued and merged results are shown.
 * PreOpenForm sets the flag that AfterBindData reads to hide the toolbar, and imports get their
 * password columns filled with CRMEncrypt output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.Core.Wechat;
using BOSApp = Kingdee.BOS.App;
using IxbeNo.DE.CRM.App.Core;
using IxbeNo.DE.CRM.Business.PlugIn.DynamicForm;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("卡资料列表插件")]
    public class CRMGuestCardList : AbstractListPlugIn
    {
        /// <summary>
        /// Custom parameters of the open request, captured in PreOpenForm. The batch store callback
        /// declares a local with the same name, which shadows this field inside that lambda.
        /// </summary>
        private Dictionary<string, object> customParams;

        /// <summary>
        /// Defaults to "1", so the toolbar stays visible unless the opener passes ShowMenu whose
        /// text is exactly "0".
        /// </summary>
        private string showMenu = "1";

        /// <summary>
        /// 界面打开前触发，读取自定义参数
        /// </summary>
        /// <param name="e"></param>
        public override void PreOpenForm(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            customParams = e.OpenParameter.GetCustomParameters();
            if (customParams.ContainsKey("ShowMenu"))
            {
                // Any value is kept as its ToString text. An integer 0 becomes "0" and hides the
                // toolbar, while "false" or " 0" leaves it shown.
                showMenu = customParams["ShowMenu"].ToString();
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Relies on showMenu already being set by PreOpenForm, which runs before data binding.
            if (showMenu=="0")
            {
                this.HideToolBar();
            }
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            // Upper-casing makes the case labels match however the operation code is spelled, e.g.
            // "UnAudit" becomes "UNAUDIT".
            string operation = e.Operation.FormOperation.Operation.ToUpper();
            switch (operation)
            {
                case "AUDIT":
                case "UNAUDIT":
                case "SUBMIT":
                case "CANCELASSIGN":
                case "ENABLE":
                case "RPTLOST":
                case "RPTUNLOST":
                case "PUSH":
                case "FORBID":
                case "SPECPUSH":
                    //判断是否选择记录，如没有则弹出提示
                    if (ListView.SelectedRowsInfo.Count < 1)
                    {
                        View.ShowErrMessage("没有选择任何数据，请先选择数据！");
                        break;
                    }
                    // Loads the full card objects for every selected primary key in one call, so
                    // DocumentStatus, Id and Number are read from stored data rather than from the
                    // list row.
                    DynamicObject[] guestCards = BusinessDataServiceHelper.Load(Context, ListView.SelectedRowsInfo.Select(r => (object)r.PrimaryKeyValue).ToArray(), ListModel.BillBusinessInfo.GetDynamicObjectType());
                    foreach (DynamicObject guestCard in guestCards)
                    {
                        // One card in status E cancels the operation for the whole selection. The
                        // loop stops at the first such card, so only one message is shown.
                        if (guestCard["DocumentStatus"].ToString() == "E")
                        {
                            e.Cancel = true;
                            this.View.ShowMessage(ResManager.LoadKDString("所选会员卡中存在已注销的会员卡，不允许执行该操作！", "016028000000570", (SubSystemType)13, new object[0]));
                            break;
                        }
                        else if (operation == "UNAUDIT"&& CRMCommonHelper.HasJournalOccurred(Context, Convert.ToInt64(guestCard["Id"])))
                        {
                            // Only UNAUDIT is blocked by journal history. If the second of three
                            // cards has journal records, the loop cancels there and the message
                            // names only that card's Number.
                            e.Cancel = true;
                            this.View.ShowNotificationMessage($"所选会员卡‘{guestCard["Number"]}’已有卡务操作记录，不允许执行反审核操作。");
                            break;
                        }
                    }
                    break;
                default:
                    break;
            }

            // The base handler runs after the checks, with e.Cancel already set when a check
            // failed.
            base.BeforeDoOperation(e);
        }

        /// <summary>
        /// Builds the map from toolbar key to the list form it opens, once for the type.
        /// tbtransinquire maps to an empty form id, so clicking it opens nothing.
        /// </summary>
        static CRMGuestCardList()
        {
            if (dict == null)
            {
                dict = new Dictionary<string, string>();
                dict.Add("tbstoreinquire", "CRM_StoredCard");
                dict.Add("tbbackinquire", "CRM_BackCard");
                dict.Add("tbtransinquire", string.Empty);
                dict.Add("tbchangeinquire", "CRM_ChangeCard");
                dict.Add("tbdestoryinquire", "CRM_SquareUpPinCard");
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Lower-casing keeps both the case labels and the lookups into dict in ShowList on
            // lower-case keys.
            string key = e.BarItemKey.ToLower();
            switch (key)
            {
                case "tbstoreinquire":
                case "tbbackinquire":
                case "tbtransinquire":
                case "tbchangeinquire":
                case "tbdestoryinquire":
                    ShowList(key);
                    break;
                case "tbautodispatch":
                    ShowAutoDispatchForm();
                    break;
                case "tbmultistore":
                    // Batch store needs at least two selected rows. Zero or one row cancels the
                    // click and points the user to the single-card operation instead.
                    if (ListView.SelectedRowsInfo.Count <= 1)
                    {
                        this.View.ShowMessage("单张卡下推储值请点击'卡务操作'按钮。");
                        e.Cancel = true;
                        break;
                    }
                    // InvalidToBatchStore validates the selection and opens the batch store popup,
                    // and its return value decides whether the click is cancelled.
                    e.Cancel = InvalidToBatchStore();
                    break;
                case "tbbatchdispatch":
                    BatchDispatch();
                    break;
                default:
                    break;
            }

            base.BarItemClick(e);
        }

        /// <summary>
        /// Shared by all list instances and filled by the static constructor before any instance
        /// member runs, so ShowList can index it without a null check.
        /// </summary>
        private static Dictionary<string, string> dict;

        #region ShowForm
        private void ShowList(string key)
        {
            // A key missing from the map, or mapped to an empty form id, returns without any
            // message.
            if (!dict.ContainsKey(key)|| string.IsNullOrEmpty(dict[key]))
            {
                return;
            }
            // Opens the related list as a floating child of this page, e.g. tbstoreinquire opens
            // CRM_StoredCard.
            ListShowParameter showViewDetail = new ListShowParameter();
            showViewDetail.FormId = dict[key];
            showViewDetail.ParentPageId = View.PageId;
            showViewDetail.OpenStyle.ShowType = ShowType.Floating;
            // The related list is limited to the selected card ids. With no selection, nothing
            // is opened.
            object[] selectedIds = this.GetSelectedIds(this.View as IListView);
            if (selectedIds == null)
            {
                View.ShowErrMessage("没有选择任何数据，请先选择数据！");
                return;
            }
            // Ids are joined by their ToString text into an IN filter, e.g. ids 101 and 205 give
            // "FGuestCardId in (101,205)".
            showViewDetail.ListFilterParameter.Filter = $"FGuestCardId in ({string.Join(",", selectedIds)})";
            View.ShowForm(showViewDetail);
        }
        /// <summary>
        /// 显示单据视图
        /// </summary>
        private void ShowAutoDispatchForm()
        {
            // Opens the dispatch form with the current context. The close callback returns
            // immediately, so no result flows back to the list.
            DynamicFormShowParameter param = new DynamicFormShowParameter();
            param.FormId = "DE_CRM_GUESTCARD_DISPATCH";
            param.Context = this.Context;
            this.View.ShowForm(param, delegate (FormResult formResult)
            {
                return;
            });
        }

        /// <summary>
        /// 批量售卡操作
        /// </summary>
        private void BatchDispatch()
        {
            // Asks the permission service for the organizations where the user holds the given
            // permission item on CRM_GuestCard. Those ids reach the batch dispatch form through
            // CustomComplexParams under the key orgList.
            var bo = new BusinessObject { Id = "CRM_GuestCard" };
            IPermissionService permissionService = BOSApp.ServiceHelper.GetService<IPermissionService>();
            List<long> orgIds = permissionService.GetPermissionOrg(Context, bo, "6e44119a58cb4a8e86f6c385e14a17ad");
            var param = new DynamicFormShowParameter { FormId = "JALMEREN_GuestCardBatchDispatch", Context = Context };
            param.CustomComplexParams.Add("orgList", orgIds);
            this.View.ShowForm(param);
        }

        /// <summary>
        /// 批量储值
        /// </summary>
        private bool InvalidToBatchStore()
        {
            // Set to true only inside the popup callback, when the popup reports cancellation.
            bool result = false;
            // Validation failures show their own message inside HasMulitCardToStore, so this path
            // returns without another one.
            if (!HasMulitCardToStore())
            {
                return result;
            }
            var form = new DynamicFormShowParameter();
            form.FormId = "JALMEREN_BatchStore";
            form.Context = Context;
            // The selected rows reach the popup under the key SelectedRows.
            form.CustomComplexParams.Add("SelectedRows", ListView.SelectedRowsInfo);

            View.ShowForm(form, delegate (FormResult formResult)
            {
                // A popup closed without return data ends the flow with no message. Only an
                // explicit IsCanceled result shows one.
                if (formResult == null || formResult.ReturnData == null)
                {
                    return;
                }
                BatchStoreInfoPopupFormReturnInfo returnInfo = (BatchStoreInfoPopupFormReturnInfo)formResult.ReturnData;
                if (returnInfo.IsCanceled)
                {
                    this.View.ShowMessage("操作被取消");
                    result = true;
                    return;
                }
                string sourceFormId = "CRM_GuestCard";
                string targetFormId = "CRM_StoredCard";
                List<ConvertRuleElement> rules = ConvertServiceHelper.GetConvertRules(View.Context, sourceFormId, targetFormId);
                // Only the rule flagged as default from CRM_GuestCard to CRM_StoredCard is used.
                // If no rule is default, the batch stops before any push.
                ConvertRuleElement rule = rules.FirstOrDefault(t => t.IsDefault);
                if (rule == null)
                {
                    View.ShowErrMessage("无可用的转换规则。");
                    return;
                }

                // Rows are read from the list again at callback time, so they reflect the
                // selection when the popup closes.
                ListSelectedRow[] srcRows = ListView.SelectedRowsInfo.ToArray();

                ConvertOperationResult pushResult = null;
                // This local customParams shadows the field, and its entries travel with the push.
                // IsBatchStore is added only for more than one row, while password, filling
                // amount, receipt and workspace from the popup are always added.
                Dictionary<string, object> customParams = new Dictionary<string, object>();
                // 记录批量储值操作标记
                if (srcRows.Count() > 1)
                    customParams.Add("IsBatchStore", true);

                customParams.Add("FPassword", returnInfo.Password);
                customParams.Add("FRealFillingAmount", returnInfo.FRealFillingAmount);
                customParams.Add("FReceiptId", returnInfo.FReceiptId);
                customParams.Add("FWorkSpaceId", returnInfo.FWorkSpaceId);
                try
                {
                    // Pushes every selected card to a stored-card bill, with a fixed target bill
                    // type id and the current organization as target.
                    PushArgs pushArgs = new PushArgs(rule, srcRows)
                    {
                        TargetBillTypeId = "f3d3e2e688c441abb293c80a83666f76",
                        TargetOrgId = this.Context.CurrentOrganizationInfo.ID,
                        CustomParams = customParams
                    };
                    // The converted entities come back in TargetDataEntities, and the loop below
                    // saves each one separately instead of saving them together.
                    pushResult = ConvertServiceHelper.Push(View.Context, pushArgs, OperateOption.Create());
                    //Load Dynamic Entity 
                    var objs = pushResult.TargetDataEntities.Select(p => p.DataEntity).ToArray();
                    // The target form metadata is loaded once and reused for every save in the
                    // loop.
                    FormMetadata formMetadata = MetaDataServiceHelper.Load(this.View.Context, targetFormId, true) as FormMetadata;

                    OperateOption op = OperateOption.Create();
                    OperateResultCollection operateResults = new OperateResultCollection();
                    List<long> idList = new List<long>();
                    // Each bill has its own try block, so one failing save is logged and skipped
                    // while the remaining bills are still saved.
                    foreach (var obj in objs)
                    {
                        try
                        {
                            IOperationResult saveResult = BusinessDataServiceHelper.Save(View.Context, formMetadata.BusinessInfo, obj, op, "Save");
                            // Collects the primary keys of successful saves. idList later filters
                            // the stored-card list opened from the result dialog.
                            if (saveResult.OperateResult.Any(r => r.SuccessStatus))
                            {
                                idList.AddRange(DataManagerUtils.ToArray<long>(saveResult.OperateResult.Where(r => r.SuccessStatus).Select(r => r.PKValue)));
                            }
                            // Coupons and messages are handled only for the entities that the save
                            // reports as successful.
                            if (saveResult.SuccessDataEnity != null)
                            {
                                DoStoreAfterSaveEvent(saveResult.SuccessDataEnity.ToList());
                            }

                            // The replacement collection names each entry by card number. Only its
                            // first entry is merged into operateResults, which gives one line per
                            // saved bill.
                            saveResult.OperateResult = PraseOperateResult(saveResult);

                            //整合保存结果
                            operateResults.Add(saveResult.OperateResult[0]);
                        }
                        catch (Exception ex)
                        {
                            // A save that throws is logged under CY_BATCHSTORE and adds no line to
                            // operateResults.
                            Logger.Error("CY_BATCHSTORE", "InvalidToBatchStore", ex);
                        }
                    }

                    //显示操作结果
                    View.Refresh();
                    // The result dialog's callback opens the stored-card list filtered by the
                    // saved ids, e.g. ids 7 and 9 give " FID in (7,9)".
                    View.ShowOperateResult(operateResults, showResult =>
                    {
                        ListShowParameter p = new ListShowParameter();
                        p.FormId = "CRM_StoredCard";
                        p.ParentPageId = View.PageId;
                        p.OpenStyle.ShowType = ShowType.Floating;
                        p.ListFilterParameter.Filter = string.Format(" FID in ({0})",
                            String.Join(",", idList));
                        View.ShowForm(p);

                    }, "BOS_BatchTips");
                }
                catch (KDExceptionValidate ex)
                {
                    // Validation exceptions show their detail text, and other platform exceptions
                    // show only their message. Any other exception is rethrown.
                    this.View.ShowErrMessage(ex.Message, ex.ValidateString);
                }
                catch (KDException bex)
                {
                    this.View.ShowErrMessage(bex.Message, "");
                }
                catch
                {
                    throw;
                }
            });
            return result;
        }

        /// <summary>
        /// Sets each result entry's Name to a card number, so the batch result dialog shows which
        /// card each line belongs to.
        /// </summary>
        private OperateResultCollection PraseOperateResult(IOperationResult saveResult)
        {
            if (saveResult.IsSuccess)
            {
                foreach (var operateResult in saveResult.OperateResult)
                {
                    if (saveResult.SuccessDataEnity != null)
                    {
                        // On success, each entry is matched to a saved entity by comparing primary
                        // keys as strings, and named by the Number of that entity's GuestCardId
                        // reference.
                        DynamicObject obj = saveResult.SuccessDataEnity.
                            Where(r => r["Id"].ToString() == operateResult.PKValue.ToString()).FirstOrDefault();
                        if (obj != null)
                        {
                            operateResult.Name = (obj["GuestCardId"] as DynamicObject)["Number"].ToString();
                        }
                    }
                }
            }
            else
            {
                // On failure, the keys of MapSuccessDataEnityIndex are paired by position with the
                // selected rows. The second key takes the second selected row, and that row's
                // Number becomes the name.
                Dictionary<string, ListSelectedRow> idxdic = new Dictionary<string, ListSelectedRow>();
                for (int i = 0; i < saveResult.MapSuccessDataEnityIndex.Keys.Count; i++)
                {
                    // Dictionary.Add throws if two keys have the same text.
                    idxdic.Add(saveResult.MapSuccessDataEnityIndex.Keys.ElementAt(i).ToString(), ListView.SelectedRowsInfo[i]);
                }

                foreach (var idx in idxdic.Keys)
                {
                    OperateResult operateResult = saveResult.OperateResult.Where(r => r.PKValue.ToString() == idx).FirstOrDefault();
                    if (operateResult != null)
                    {
                        operateResult.Name = idxdic[idx].Number;
                    }
                    else
                    {
                        // A key with no matching entry gets a new failed entry. Its message
                        // collects every validation error whose BillPKID equals the key, each
                        // appended as " message, ".
                        var loadOr = new OperateResult();
                        // RowIndex is one past the current count, so each appended entry takes the
                        // next index after the existing ones.
                        loadOr.RowIndex = saveResult.OperateResult.Count + 1;
                        loadOr.PKValue = idx;
                        loadOr.SuccessStatus = false;
                        loadOr.Name = idxdic[idx].Number;
                        loadOr.Number = "";
                        loadOr.Message = "下推失败：";
                        foreach (var verr in saveResult.ValidationErrors)
                        {
                            if (verr.BillPKID == idx)
                            {
                                loadOr.Message += string.Format(" {0}, ", verr.Message);
                            }
                        }
                        saveResult.OperateResult.Add(loadOr);
                    }

                }
            }
            return saveResult.OperateResult;
        }

        /// <summary>
        /// 批量储值单后事件操作，对保存成功的储值单添加优惠券，推送微信信息。
        /// </summary>
        /// <param name="successDataEntity"></param>
        private void DoStoreAfterSaveEvent(List<DynamicObject> successDataEntity)
        {
            // Bills are processed in order. An exception stops the remaining bills of this call,
            // shows its message as a notification and is logged.
            try
            {
                foreach (DynamicObject sObj in successDataEntity)
                {
                    // 批量储值单后事件的处理

                    //会员卡对象
                    DynamicObject cardObj = sObj["GuestCardId"] as DynamicObject;

                    //发放会员储值获得的优惠券，则调用优惠券的发放接口
                    int couponId = Convert.ToInt32(sObj["FCouponId_Id"]);
                    int couponQty = Convert.ToInt32(sObj["FCouponQty"]);
                    // Coupons are issued only when both the coupon id and the quantity are
                    // positive, e.g. id 12 with quantity 0 issues nothing.
                    if (couponId > 0 && couponQty > 0)
                    {
                        //存在卡号
                        string cardNumber = cardObj["Number"].ToString();

                        CouponService couponService = new CouponService();
                        //发券――未指定券二维码后缀码的时候，固定为 0
                        couponService.DistributeCouponToGuest(Context, couponId, couponQty, cardNumber, 0, "", "");
                    }
                    // A message is queued only for cards with a non-empty FThirdPartyId. Amounts,
                    // balance and points are rounded to two decimals with decimal.Round, which
                    // rounds midpoints to even, so 1.005 becomes 1.00 and 1.015 becomes 1.02.
                    if (!string.IsNullOrEmpty(cardObj["FThirdPartyId"].ToString()))
                    {
                        WechatTemplateMessage wechatMsg = new WechatTemplateMessage
                        {
                            ntype = (int)WechatMessageType.StoreValueMessage,
                            incode = cardObj["FThirdPartyId"].ToString(),
                            itype = Convert.ToInt32(InfoTypeEnum.CrmStore),
                            value = decimal.Round(Convert.ToDecimal(sObj["RealFillingAmount"]), 2),
                            curvalue = decimal.Round(Convert.ToDecimal(sObj["CurrentBalance"]), 2),
                            score = decimal.Round(Convert.ToDecimal(sObj["PointDecimal"]), 2),
                            curscore = decimal.Round(Convert.ToDecimal(sObj["UsableTotalScore"]), 2),
                            shopid = Convert.ToInt32(sObj["OrgId_Id"]),
                            shopname = (sObj["OrgId"] as DynamicObject)["Name"].ToString()
                        };

                        // The post is wrapped in a delegate handed to the queue rather than called
                        // directly here.
                        WechatMessageQueue.Instance.EnqueueItem(() =>
                        {
                            WechatManager.Instance.PostMessage(Context, wechatMsg);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                this.View.ShowNotificationMessage(ex.Message);
                Logger.Error("CY_CRMGuestCardList", "Batch Store DoStoreAfterSaveEvent error:", ex);
            }

        }


        /// <summary>
        /// 显示下推的操作结果页
        /// </summary>
        /// <param name="targetFormId"></param>
        /// <param name="pushResult"></param>
        /// <param name="objs"></param>
        public void ShowPushResult(string targetFormId, ConvertOperationResult pushResult, DynamicObject[] objs)
        {
            BillShowParameter showParameter = new BillShowParameter();     //转换结果Form的显示参数
            showParameter.ParentPageId = this.View.PageId;

            // One converted bill opens the target form in add-new mode, with the entity held under
            // session key ConverOneResult. Several bills open the generic convert result form with
            // the whole array, and none opens nothing.
            if (objs.Length == 1)
            {
                showParameter.FormId = targetFormId;
                showParameter.Status = OperationStatus.ADDNEW;    //显示为新增
                showParameter.CreateFrom = CreateFrom.Push;       //来源方式为下推		
                showParameter.AllowNavigation = false;

                string sessionKey = "ConverOneResult";
                string sessionKeyForValidationInfo = "ConvertValidationInfo";
                showParameter.CustomParams.Add("_ConvertSessionKey", sessionKey);
                // Session entries are written before ShowForm, so the opened form can read them by
                // the key passed in _ConvertSessionKey.
                this.View.Session[sessionKeyForValidationInfo] = pushResult.ValidationErrors;
                this.View.Session[sessionKey] = objs[0];
            }
            else if (objs.Length > 1)
            {
                showParameter.FormId = "BOS_ConvertResultForm";
                string sessionKey = "ConvertResults";
                string sessionKeyForValidationInfo = "ConvertValidationInfo";
                this.View.Session[sessionKey] = objs;
                this.View.Session[sessionKeyForValidationInfo] = pushResult.ValidationErrors;
                showParameter.CustomParams.Add("_ConvertResultFormId", targetFormId);
            }
            else
            {
                return;
            }              
            showParameter.OpenStyle.ShowType = ShowType.Floating;    //目标Form的打开样式
            this.View.ShowForm(showParameter);       
           
        }

        /// <summary>
        /// 选中记录是否存在记录状态不是已审核，已启用且非挂失的卡
        /// </summary>
        /// <returns></returns>
        private bool HasMulitCardToStore()
        {
            var list = ListView.SelectedRowsInfo.ToList();
            // Every row must have FDocumentStatus C, FForbidStatus A and FRptLostStatus A, read
            // from the list row data. One row that fails rejects the whole selection with a
            // message.
            if (list.Any(r => r.DataRow["FDocumentStatus"].ToString() != "C" ||
               r.DataRow["FForbidStatus"].ToString() != "A" ||
               r.DataRow["FRptLostStatus"].ToString() != "A"))
            {
                this.View.ShowErrMessage("所选记录中存在未审核或已禁用或已挂失的卡，不能下推储值单，请检查后再试。");
                return false;
            }
            // Selections of one row or fewer fail here without a message. BarItemClick already
            // refuses them before calling this.
            if (list.Count <= 1)
            {
                return false;
            }

            // 查询缓存中是否有的单据号
            List<int> lockedCards = CRMCommonHelper.GetLockedCardIds(Context);
            // Selected primary keys are compared as Int32 against the locked card ids. Every
            // locked card in the selection is named in one message, e.g. cards A1 and B2 give
            // 'A1,B2'.
            if (lockedCards.Count > 0)
            {
                // 若存在存在会员卡被临时缓存的情况，则禁止储值
                List<string> lockedCardNumbers = new List<string>();
                bool hasLocked = false;
                foreach (var row in list)
                {
                    if (lockedCards.Contains(Convert.ToInt32(row.PrimaryKeyValue)))
                    {
                        hasLocked = true;
                        lockedCardNumbers.Add(row.Number);
                    }
                }

                if (hasLocked)
                {
                    //会员卡存在储值、转让冲突，无法操作
                    this.View.ShowErrMessage($"会员卡'{string.Join(",", lockedCardNumbers)}'正在使用，无法进行储值操作，请先关闭相关单据页面或清除冲突后再试。");
                    return false;
                }
            }

            return true;
        }
        #endregion


        /// <summary>
        /// 引入支持excel导入密码为原文明文问题
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeImportData(BeforeImportDataArgs e)
        {
            base.BeforeImportData(e);
            // Every table in the import data set is processed. Both password columns are added
            // when missing, so the assignments below always find them.
            for (int i = 0; i < e.DataSource.Tables.Count; i++)
            {
                // hasPasswordColumn records whether the sheet supplied FPASSWORD itself. A column added below
                // is empty, so its rows get the encryption of an empty string rather than a read
                // value.
                bool hasPasswordColumn = true;
                if (!e.DataSource.Tables[i].Columns.Contains("FPASSWORD"))
                {
                    hasPasswordColumn = false;
                    //增加密码行
                    e.DataSource.Tables[i].Columns.Add("FPASSWORD", typeof(string));
                }
                if (!e.DataSource.Tables[i].Columns.Contains("FCONFIRMPASSWORD"))
                {
                    //增加确认密码行
                    e.DataSource.Tables[i].Columns.Add("FCONFIRMPASSWORD", typeof(string));
                }
                // Each row's password is trimmed before CRMEncrypt, and the same result is written
                // to FCONFIRMPASSWORD, so both columns hold equal values after import.
                for (int j = 0; j < e.DataSource.Tables[i].Rows.Count; j++)
                {
                    //获取密码
                    string pwd = e.DataSource.Tables[i].Rows[j]["FPASSWORD"] == null ? string.Empty : e.DataSource.Tables[i].Rows[j]["FPASSWORD"].ToString().Trim();
                    //加密密码
                    string cPassSecret = hasPasswordColumn ? this.CRMEncrypt(pwd) : this.CRMEncrypt(string.Empty);
                    //赋值密码
                    e.DataSource.Tables[i].Rows[j]["FPASSWORD"] = cPassSecret;
                    //赋值确认密码
                    e.DataSource.Tables[i].Rows[j]["FCONFIRMPASSWORD"] = cPassSecret;
                }
            }
        }
    }
}
