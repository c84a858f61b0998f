/*
 * Runs a customer bill form that embeds related lists and one bill in its panels, and keeps the
 * customer's mobile number encrypted in storage but masked on screen. On bind it checks licences
 * for each related module, marks the granted ones in BillLicense and queues an action in AddRules
 * that fills that module's panel, filtered to the customer's master record. The mobile number is
 * decrypted on load, validated before save only when the user changed it, and written back
 * encrypted by direct SQL after a successful save. PKValueFilterString is shared: AfterBindData
 * and several panel actions overwrite it, and ShowList reads whatever it last held.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Log;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.VerificationHelper;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.CRM.Business.PlugIn.DynamicForm;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.CRM;
using Kingdee.BOS.Core.SqlBuilder;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("客户表单插件"), HotUpdate]
    public class CRMGuestEdit : AbstractMDIBillPlugIn
    {
        //定义特殊标识
        const string GUESTCARD = "CRM_GuestCard";
        const string STORECARD = "CRM_StoredCard";
        const string GUESTFININFO = "CRM_GuestFinInfo";
        const string COUPON = "DE_CRM_Coupon";
        const string USECONVERTINTEGRAL = "DE_CRM_UseConvertIntegral";
        const string AGREEMANGE = "CRM_AgreeManage";
        const string CREDITBILL = "DE_CRM_CreditBill";
        const string REFUND = "CRM_ReceivableNote";
        /// <summary>
        /// Licence group id passed to every IsLicense call.
        /// </summary>
        const string GROUPID = "K3Cloud_ERP_CY";
        /// <summary>
        /// Fallback subsystem id IsLicense uses when the module's own subsystem id is not found.
        /// </summary>
        const string CYLSYY = "CY_CAS";
        /// <summary>
        /// Subsystem ids passed to IsLicense; the card and stored-card modules check the first,
        /// coupons and points exchange the second, agreements, credit and refunds the third.
        /// </summary>
        const string HYKWGL = "4a323a2291194326b8434f2a5f7036e4";
        const string YXCHGL = "c6c3bceb209f468396dad270a858935e";
        const string XYKHGL = "e9fe6bd9e8be40279b4dbfd8f9d2b2b6";
        /// <summary>
        /// Panel-building actions keyed like BillLicense; built at most once per plugin instance,
        /// on the first AfterBindData.
        /// </summary>
        Dictionary<string, Action> AddRules;
        /// <summary>
        /// Per-module flag that the licence check passed; an action exists in AddRules exactly when
        /// its flag is true.
        /// </summary>
        Dictionary<string, bool> BillLicense;
        /// <summary>
        /// Set from the role check in ProcessPhoneField; when true the shown mobile number is
        /// masked.
        /// </summary>
        bool needEcryptPhoneNumber = false;
        string PKValue { get; set; }
        string PKValueFilterString { get; set; }
        /// <summary>
        /// Decrypted number and the text actually placed in FMobile; BeforeSave compares the field
        /// with mobileShowText to detect a user edit.
        /// </summary>
        string mobilePlaintext = string.Empty;
        string mobileShowText = string.Empty;
        //变量
        string showMenu = "1";
        /// <summary>
        /// Only filled in PreOpenForm; AfterBindData reads it when showMenu is "0".
        /// </summary>
        Dictionary<string, object> customParams;

        public CRMGuestEdit()
        {
            // Every module starts unlicensed so that AfterBindData can index any key without a
            // missing-key error.
            if (BillLicense == null)
            {
                BillLicense = new Dictionary<string, bool>();
                //表头按钮状态
                BillLicense.Add(GUESTCARD, false);
                BillLicense.Add(STORECARD, false);
                BillLicense.Add(GUESTFININFO, false);
                BillLicense.Add(COUPON, false);
                BillLicense.Add(USECONVERTINTEGRAL, false);
                BillLicense.Add(AGREEMANGE, false);
                BillLicense.Add(CREDITBILL, false);
                BillLicense.Add(REFUND, false);
            }
        }
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            // Keep the parameters so AfterBindData can read OnlyShowVipTab later.
            customParams = e.OpenParameter.GetCustomParameters();
            if (customParams.ContainsKey("ShowMenu"))
            {
                showMenu = customParams["ShowMenu"].ToString();
            }
        }

        /// <summary>
        /// 绑定数据之后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // For a new customer, the two flags follow the chosen customer group by comparing its
            // Name with localized text, so the match depends on the current language resources.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                //客户类别
                object obj = this.View.Model.GetValue("FGuestGroup");
                if (obj != null)
                {
                    DynamicObject dyObj = obj as DynamicObject;
                    this.View.Model.SetValue("FIsAgreementCust", dyObj["Name"].ToString() == ResManager.LoadKDString("协议客户", "016028000000572", SubSystemType.CRM));
                    this.View.Model.SetValue("FIsMember", dyObj["Name"].ToString() == ResManager.LoadKDString("会员", "016028000000573", SubSystemType.CRM));
                }
            }
            if (showMenu == "0")
            {
                this.HideToolBar();
                // With the menu hidden and OnlyShowVipTab set to "1", the other six tabs are
                // hidden as well.
                if (customParams.ContainsKey("OnlyShowVipTab") && Convert.ToString(customParams["OnlyShowVipTab"]) == "1")
                {
                    this.View.GetControl("FTabOtherInfo").Visible = false;
                    this.View.GetControl("FTab_GuestInfo").Visible = false;
                    this.View.GetControl("FTab_GiftExchange").Visible = false;
                    this.View.GetControl("FTab_Agreement").Visible = false;
                    this.View.GetControl("FTab_Charge").Visible = false;
                    this.View.GetControl("FTab_Refund").Visible = false;
                }
            }

            // Binding a card needs a saved record, so the button is enabled only when Id is above
            // zero.
            this.View.GetMainBarItem("tbBindGuestCard").Enabled = Convert.ToInt32(this.View.Model.DataObject["Id"]) > 0;
            // GetValue returns a boolean here, and its text "True" upper-cased becomes "TRUE", so
            // the consumption list button shows only for members.
            this.View.GetMainBarItem("tbConsumeList").Visible = this.View.Model.GetValue("FIsMember").ToString().ToUpper().Trim() == "TRUE";
            // Turns on tab selection events so TabItemSelectedChange is raised.
            this.View.GetControl<TabControl>("FTab").SetFireSelChanged(true);
            var pkObj = this.View.OpenParameter.PkValue;
            // Uses "0" when the form opens without a primary key, as for a new record.
            PKValue = pkObj == null ? "0" : pkObj.ToString();
            // Default filter for the card panels: guests that share this customer's master id and
            // either own a card directly or own one that has an issue row; the union removes
            // duplicate guest ids.
            PKValueFilterString = string.Format(@"FGuestID in (
					select G.FGuestID from T_CRM_GUESTCARD G 
					Inner Join (SELECT FID FROM T_CRM_GUEST WHERE FMASTERID={0}) A ON G.FGUESTID = A.FID --AND (G.FUSEORGID = {1})
				union
					select G.FGuestID from T_CRM_GUESTCARD G 
					Inner Join T_CRM_GuestCard_Issue IG ON G.FID = IG.FID 
					Inner Join 
					(SELECT FID FROM T_CRM_GUEST WHERE FMASTERID={0}) A ON G.FGUESTID = A.FID --AND (IG.FIssueOrgID = {1})
				) ", Model.DataObject["msterID"], Model.DataObject["UseOrgId_Id"]);

            //处理手机号脱敏显示
            ProcessPhoneField();

            //控制表头表身添加
            if (AddRules == null)
            {
                // Each licensed module adds one action; the actions run only further down, so
                // their filters are formatted from the current data object when they run, not when
                // they are added.
                AddRules = new Dictionary<string, Action>();
                if (IsLicense(Context, GROUPID, GUESTCARD, HYKWGL))
                {
                    // One licence check unlocks two panels: the card list and the finance info
                    // bill.
                    BillLicense[GUESTCARD] = true;
                    BillLicense[GUESTFININFO] = true;

                    // Passes the toolbar keys to omit and the columns to hide; the card list gets
                    // showMenu, so it follows the ShowMenu parameter.
                    AddRules.Add(GUESTCARD, () =>
                    {
                        AddListForm(GUESTCARD, "FPanelBaseInfo", PKValueFilterString, "tbSplitPrint,tbInputAndOutPut,tbAccessory,tbSplitBussinessOpt,tbPara,tbClose", showMenu, "FCreateOrgId_FName,FUseOrgId_FName,FFORBIDSTATUS", "1");
                    });

                    AddRules.Add(GUESTFININFO, () =>
                    {
                        // Embeds a single bill, opened with this customer's key and the form's own
                        // status, instead of a list.
                        AddBillForm(GUESTFININFO, "FPanelFinInfo", PKValue, this.View.OpenParameter.Status, null);
                    });

                }
                if (IsLicense(Context, GROUPID, STORECARD, HYKWGL))
                {
                    BillLicense[STORECARD] = true;
                    AddRules.Add(STORECARD, () =>
                    {
                        AddListForm(STORECARD, "FPanelOtherInfo", PKValueFilterString,
                            "tbFilter,tbSplitPrint,tbInputAndOutPut,tbAccessory,tbSplitBussinessOpt,tbPara,tbClose", "1",
                            "FCreateOrgId_FName,FUseOrgId_FName,FDOCUMENTSTATUS,FFORBIDSTATUS", "1");
                    });
                }
                if (IsLicense(Context, GROUPID, COUPON, YXCHGL))
                {
                    BillLicense[COUPON] = true;
                    AddRules.Add(COUPON, () =>
                    {
                        // Replaces the shared filter: only coupons of this master's guests that
                        // are in use status A, not forbidden and not outdated.
                        PKValueFilterString = string.Format(@"FGuestID in (SELECT FID FROM T_CRM_GUEST WHERE FMASTERID={0}) 
                                        and  FID in (select distinct FID from T_CRM_Coupon where FUSESTATUS='A' AND FFORBIDSTATUS='A' AND FIsOutDated=0 )", Model.DataObject["msterID"]);
                        AddListForm(COUPON, "FPanelCoupon", PKValueFilterString,
                             "tbFilter,tbSplitPrint,tbInputAndOutPut,tbAccessory,tbSplitBussinessOpt,tbPara,tbClose", showMenu,
                             "FCreateOrgId_FName,FUseOrgId_FName,FDOCUMENTSTATUS,FFORBIDSTATUS", "1");
                    });
                }
                if (IsLicense(Context, GROUPID, USECONVERTINTEGRAL, YXCHGL))
                {
                    BillLicense[USECONVERTINTEGRAL] = true;
                    AddRules.Add(USECONVERTINTEGRAL, () =>
                    {
                        // Sets no filter of its own, so it uses whatever PKValueFilterString holds
                        // when it runs; in the order below that is the coupon filter whenever
                        // coupons are licensed.
                        AddListForm(USECONVERTINTEGRAL, "FPanelGiftExchange", PKValueFilterString,
                            "tbFilter,tbSplitPrint,tbInputAndOutPut,tbAccessory,tbSplitBussinessOpt,tbPara,tbClose", "1",
                            "FCreateOrgId_FName,FUseOrgId_FName,FDOCUMENTSTATUS,FFORBIDSTATUS", "1");
                    });
                }
                if (IsLicense(Context, GROUPID, AGREEMANGE, XYKHGL))
                {
                    BillLicense[AGREEMANGE] = true;
                    AddRules.Add(AGREEMANGE, () =>
                    {
                        // Filters by master id and also by the record's use organisation, so each
                        // store sees only its own agreements.
                        PKValueFilterString = string.Format(@"FGuestID in (SELECT FID FROM T_CRM_GUEST WHERE FMASTERID={0} AND FUSEORGID = {1}) ", Model.DataObject["msterID"], Model.DataObject["UseOrgId_Id"]);//单客户多门店增加组织过滤
                        AddListForm(AGREEMANGE, "FPanelAgreeManage", PKValueFilterString,
                            "tbFilter,tbSplitPrint,tbInputAndOutPut,tbAccessory,tbSplitBussinessOpt,tbPara,tbClose", "1",
                            "FCreateOrgId_FName,FUseOrgId_FName,FDOCUMENTSTATUS,FFORBIDSTATUS", "1");
                    });
                }
                if (IsLicense(Context, GROUPID, CREDITBILL, XYKHGL))
                {
                    BillLicense[CREDITBILL] = true;
                    AddRules.Add(CREDITBILL, () =>
                    {
                        PKValueFilterString = string.Format(@"FGuestID in (SELECT FID FROM T_CRM_GUEST WHERE FMASTERID={0}) ", Model.DataObject["msterID"]);
                        AddListForm(CREDITBILL, "FPanelCHarge", PKValueFilterString,
                            "tbFilter,tbSplitPrint,tbInputAndOutPut,tbAccessory,tbSplitBussinessOpt,tbPara,tbClose", "1",
                            "FCreateOrgId_FName,FUseOrgId_FName,FDOCUMENTSTATUS,FFORBIDSTATUS", "1");
                    });
                }
                if (IsLicense(Context, GROUPID, REFUND, XYKHGL))
                {
                    BillLicense[REFUND] = true;
                    AddRules.Add(REFUND, () =>
                    {
                        PKValueFilterString = string.Format(@"FGuestID in (SELECT FID FROM T_CRM_GUEST WHERE FMASTERID={0}) ", Model.DataObject["msterID"]);
                        AddListForm(REFUND, "FPanelRefund", PKValueFilterString,
                            "tbFilter,tbSplitPrint,tbInputAndOutPut,tbAccessory,tbSplitBussinessOpt,tbPara,tbClose", "1",
                            "FCreateOrgId_FName,FUseOrgId_FName,FDOCUMENTSTATUS,FFORBIDSTATUS", "1");
                    });
                }

            }
            // Panels are built only when the form has a parent page, as when it sits inside
            // another page.
            if (View.OpenParameter.ParentPageId != null)
            {
                // Closes every existing child page and pushes the close to the client before the
                // panels are added again.
                foreach (string pageId in View.GetChildenPageIds())
                {
                    IDynamicFormView form = this.View.GetView(pageId) as IDynamicFormView;
                    if (form != null)
                    {
                        form.Close();
                        ((IDynamicFormView)this.View).SendDynamicFormAction(form);
                    }
                }
                // Fixed order matters: GUESTCARD and STORECARD use the filter from above, and the
                // later actions overwrite PKValueFilterString one after another.
                if (BillLicense[GUESTCARD])
                    AddRules[GUESTCARD]();
                if (BillLicense[STORECARD])
                    AddRules[STORECARD]();
                if (BillLicense[GUESTFININFO])
                    AddRules[GUESTFININFO]();
                if (BillLicense[COUPON])
                    AddRules[COUPON]();
                if (BillLicense[USECONVERTINTEGRAL])
                    AddRules[USECONVERTINTEGRAL]();
                if (BillLicense[AGREEMANGE])
                    AddRules[AGREEMANGE]();
                if (BillLicense[CREDITBILL])
                    AddRules[CREDITBILL]();
                if (BillLicense[REFUND])
                    AddRules[REFUND]();
            }
            // Clears the mobile field for a new record after all the defaults above are bound.
            if (View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                this.View.Model.SetValue("FMobile", "");
            }
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // Both values are trimmed, and null becomes empty, so an empty mobile number skips all
            // validation.
            var mobileValue = this.Model.GetValue("FMobile") == null ? string.Empty : this.Model.GetValue("FMobile").ToString().Trim();
            var numberValue = this.Model.GetValue("FNumber") == null ? string.Empty : this.Model.GetValue("FNumber").ToString().Trim();
            if (!string.IsNullOrEmpty(mobileValue))
            {
                // A new record is always validated; an edited one only when the field differs from
                // the masked text set on load, so an unchanged masked number is never
                // format-checked.
                if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
                {
                    if (!this.IsPhoneValid(mobileValue, numberValue))
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                else if (this.View.OpenParameter.Status == OperationStatus.EDIT
                        && this.mobileShowText != mobileValue)
                {
                    if (!this.IsPhoneValid(mobileValue, numberValue))
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }


        public override void AfterSave(AfterSaveEventArgs e)
        {
            // Runs only after a successful save with a non-empty mobile number.
            if (e.OperationResult.IsSuccess && this.View.Model.GetValue("FMobile") != null && !string.IsNullOrEmpty(this.View.Model.GetValue("FMobile").ToString().Trim()))
            {
                string mobileWriteStr = this.View.Model.GetValue("FMobile").ToString().Trim();
                if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
                {
                    // 手机号码加密保存赋值
                    this.mobilePlaintext = mobileWriteStr;
                    // New record: the typed value is the plaintext, and it is masked for display
                    // if the role needs it.
                    this.mobileShowText = this.needEcryptPhoneNumber ? this.GetPhoneShowStr(this.mobilePlaintext) : this.mobilePlaintext;
                }
                else if (this.View.OpenParameter.Status == OperationStatus.EDIT)
                {
                    // Edited record: if the field still equals the shown text the user did not
                    // touch it, so the decrypted plaintext from load is kept; otherwise the typed
                    // value becomes the new plaintext. Masking needs at least 11 characters.
                    this.mobilePlaintext = mobileShowText != mobileWriteStr ? mobileWriteStr : this.mobilePlaintext;
                    this.mobileShowText = this.needEcryptPhoneNumber ? this.GetPhoneShowStr(this.mobilePlaintext) : this.mobilePlaintext;
                }
                // Overwrites the stored mobile number with the encrypted plaintext, matching rows
                // by FNUMBER, after the normal save has already written the field.
                string strSql = "/*dialect*/update T_CRM_GUEST set FMOBILE=@FMOBILE where FNUMBER=@FNUMBER;";
                List<SqlParam> sqlParams = new List<SqlParam>
                {
                    new SqlParam("@FMOBILE", KDDbType.String, CRMPhoneEncrypt.Encrypt(this.mobilePlaintext, true)),
                    new SqlParam("@FNUMBER", KDDbType.String, Convert.ToString(this.View.Model.GetValue("FNumber")))
                };
                DBUtils.Execute(this.Context, strSql, sqlParams);
                // Shows the masked or plain text again, so the form never holds the stored
                // ciphertext.
                this.View.Model.SetValue("FMobile", this.mobileShowText);
            }
        }

        //自定义事件
        public override void CustomEvents(CustomEventsArgs e)
        {
            base.CustomEvents(e);
            // When the card list raises its event, the stored-card list is refiltered to the
            // selected card, or to card id "0" when nothing is selected. This reads both pages
            // from dictPageIds, so both panels must exist.
            if (e.Key == GUESTCARD)
            {
                var listView = this.View.GetView(dictPageIds[GUESTCARD]) as IListView;
                var listInfo = listView.CurrentSelectedRowInfo;
                var storeView = this.View.GetView(dictPageIds[STORECARD]) as IListView;
                var storeFilter = storeView.OpenParameter.FilterParameter.FilterString.Trim();
                storeView.OpenParameter.SetCustomParameter("FGUESTCARDID", listInfo == null ? "0" : listInfo.PrimaryKeyValue);
                storeView.OpenParameter.FilterParameter.FilterString = this.GetFilter(dictPageIds[STORECARD], "FGUESTCARDID", listInfo == null ? "0" : listInfo.PrimaryKeyValue);
                storeView.RefreshByFilter();
                // Pushes the refreshed stored-card list to the client.
                this.View.SendDynamicFormAction(storeView);
            }

        }

        // 标签切换处理
        public override void TabItemSelectedChange(TabItemSelectedChangeEventArgs e)
        {
            base.TabItemSelectedChange(e);
            if (e.Key == "FTAB")
            {
                var tabKey = e.TabKey.ToUpper();
            }
        }
        //按钮点击
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Keys are upper-cased, so the case labels below must be upper case.
            var barItemKey = e.BarItemKey.ToUpper();
            switch (barItemKey)
            {
                case "TBCONSUMELIST":
                    ShowList(barItemKey);
                    break;
                case "TBBINDGUESTCARD":
                    BindGuestCard();//绑定会员卡
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 数据变化
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            var fieldKey = e.Field.FieldName.ToUpper();
            switch (fieldKey)
            {
                case ("FADDRDEFAULT"):
                    // Only checking a row's default-address box clears the others; unchecking one
                    // changes nothing.
                    if ((bool)e.NewValue)
                    {
                        SetDefaultAddress(e.Row);
                    }
                    break;
                default:
                    break;
            }
            base.DataChanged(e);
        }

        /// <summary>
        /// F7输入弹出时
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            var fieldKey = e.FieldKey.ToUpper();
            var customFilterString = string.Empty;
            switch (fieldKey)
            {
                default:
                    break;
            }
        }

        /// <summary>
        /// 操作之后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // A batch result view is shown only for a successful StatusConvert that returned more
            // than one row result.
            if (e.OperationResult != null && e.OperationResult.IsSuccess && e.Operation.Id == "StatusConvert" && e.OperationResult.OperateResult.Count > 1)
            {
                this.View.ShowOperateResult(e.OperationResult.OperateResult, "BOS_BatchTips");
            }
        }

        #region 自定义方法
        /// <summary>
        /// Maps an upper-cased toolbar key to the list form that ShowList opens; filled once in the
        /// static constructor.
        /// </summary>
        static Dictionary<string, string> dict;
        static CRMGuestEdit()
        {
            if (dict == null)
            {
                dict = new Dictionary<string, string>();
                dict.Add("TBCONSUMELIST", "CRM_ConsumeCard");
            }
        }

        private void ShowList(string key)
        {
            // Unknown keys or empty form ids do nothing.
            if (!dict.ContainsKey(key) || string.IsNullOrEmpty(dict[key]))
                return;
            ListShowParameter show = new ListShowParameter();
            show.FormId = dict[key];
            show.ParentPageId = this.View.PageId;
            show.OpenStyle.ShowType = ShowType.MainNewTabPage;
            // Uses the shared filter as it stands now, which may be the value last written by a
            // panel action rather than the one from AfterBindData.
            show.ListFilterParameter.Filter = this.PKValueFilterString;
            this.View.ShowForm(show);
        }
        //绑定会员卡
        private void BindGuestCard()
        {
            int guestCardId = 0;
            // The card is linked by the customer's Id, so an unsaved record is refused.
            if (Convert.ToInt32(this.View.Model.DataObject["Id"]) <= 0)
            {
                this.View.ShowErrMessage("请先保存单据数据！");
                return;
            }
            DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter
            {
                FormId = "JALMEREN_CRM_BindGuestCard"
            };
            this.View.ShowForm(dynamicFormShowParameter, (FormResult formResult) =>
            {
                if (formResult != null && formResult.ReturnData != null)
                {
                    // The popup must return BindCardPopupFormReturnInfo; a cancelled popup or a
                    // card id that is not an integer stops before any update.
                    var returnInfo = (BindCardPopupFormReturnInfo)formResult.ReturnData;
                    if (returnInfo.IsCanceled)
                    {
                        this.View.ShowMessage("操作被取消");
                        return;
                    }
                    if (!int.TryParse(returnInfo.FGuestCardId, out guestCardId))
                    {
                        this.View.ShowMessage("数据返回错误！");
                        return;
                    }
                    // Points the chosen card at this customer with a direct update; zero affected
                    // rows is reported as a failure.
                    string sql = string.Format("UPDATE  T_CRM_GUESTCARD SET FGUESTID={0} WHERE FID= {1}", this.View.Model.DataObject["Id"], guestCardId);
                    if (DBServiceHelper.Execute(this.Context, sql) <= 0)
                    {
                        this.View.ShowErrMessage("绑定会员卡失败！");
                    }
                    // Refreshes the form whether the update succeeded or not.
                    this.View.InvokeFormOperation(FormOperationEnum.Refresh);
                }
            });
        }

        // 手机号码处理
        private void ProcessPhoneField()
        {
            // Decides per current organisation and user whether numbers are shown masked.
            this.needEcryptPhoneNumber = CRMCommonHelper.IsRolePhoneNeedEncryted(this.Context, this.Context.CurrentOrganizationInfo.ID, this.Context.UserId);
            // Numbers are decrypted only when an existing record opens; a new record has nothing
            // to decrypt.
            if (this.View.OpenParameter.Status == OperationStatus.EDIT || this.View.OpenParameter.Status == OperationStatus.VIEW)
            {
                this.PhoneDisplay();
                //此处逻辑为微信绑定的客户则不允许更改手机号码 （客户资料表单上已进行处理），故无需处理客户档案列表手机号码的解密加密
                this.CheckWechatBind();
            }
        }
        private void CheckWechatBind()
        {
            // Only in edit mode: a customer with any card that has third-party type '1' and a
            // non-empty third-party id has the mobile field disabled.
            if (this.View.OpenParameter.Status == OperationStatus.EDIT)
            {
                var strSql = @"/*dialect*/ select COUNT(1) from T_CRM_GUEST g
										left join T_CRM_GUESTCARD gc on gc.FGUESTID = g.FID
										where gc.FTHIRDPARTYTYPE='1' and len(gc.FTHIRDPARTYID) > 0
										and g.FID=@FID;";
                if (DBUtils.ExecuteScalar<int>(this.Context, strSql, 0, new SqlParam("@FID", KDDbType.Int64, Convert.ToInt64(this.View.OpenParameter.PkValue))) > 0)
                {
                    this.View.GetControl("FMobile").Enabled = false;
                }
            }
        }
        private void PhoneDisplay()
        {
            // 前端手机号码显示加密显示
            string mobileValue = this.View.Model.GetValue("FMobile") != null ? this.View.Model.GetValue("FMobile").ToString() : string.Empty;
            Logger.Info("CY_CRM_IsHaveLicenseFMobile",mobileValue+"-"+ mobileValue.Length);
            // Only a stored value of exactly 20 characters is treated as encrypted and decrypted;
            // any other value is left in the field as stored.
            if (!string.IsNullOrEmpty(mobileValue) && mobileValue.Length==20)
            {
                string mobilePlaintext = CRMPhoneEncrypt.Decrypt(mobileValue);
                this.mobilePlaintext = mobilePlaintext;
                // Masking is applied only when the decrypted number has exactly 11 characters, the
                // length GetPhoneShowStr needs.
                this.mobileShowText = this.needEcryptPhoneNumber && mobilePlaintext.Length == 11 ? this.GetPhoneShowStr(mobilePlaintext) : mobilePlaintext;
                this.View.Model.SetValue("FMobile", this.mobileShowText);
            }
        }

        private bool IsPhoneValid(string phone, string number)
        {
            // Fails when the format check fails or another customer, told apart by number, already
            // uses the phone; the error is shown before returning false.
            if (!CRMCommonHelper.IsValidPhoneFormat(phone) || CRMCommonHelper.IsExistPhoneNumber(this.Context, phone, number))
            {
                this.View.ShowErrMessage($"手机号“{phone}”格式不正确或已被其他客户使用！");
                return false;
            }
            return true;
        }
        private string GetPhoneShowStr(string phone)
        {
            // Keeps the first three and the last four of eleven characters, e.g. "12345678901"
            // becomes "123****8901"; shorter input throws.
            return $"{phone.Substring(0, 3)}****{phone.Substring(7, 4)}";
        }
        //多选框变化时
        private void SetDefaultAddress(int currRowIndex)
        {
            // Leaves only the current row checked, e.g. with 3 rows and row 1 checked, rows 0 and
            // 2 are set to false.
            int rowCount = this.View.Model.GetEntryRowCount("FAddressEntity");
            for (int i = 0; i < rowCount; i++)
            {
                if (i != currRowIndex)
                {
                    this.View.Model.SetValue("FAddrDefault", false, i);
                }
            }

            // Redraws the column so the cleared boxes show at once.
            this.View.UpdateView("FAddrDefault");
        }
        #endregion

        #region 权限控制不同模块显示

        /// <summary>
        /// 判断是否有当前注册版本
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="groupid">注册版本</param>
        /// <param name="formid">菜单</param>
        /// <param name="systemId">系统id</param>
        /// <returns></returns>
        private Boolean IsLicense(Context ctx, string groupid, string formid, string systemId)
        {
            bool result = false;
            // Checks in order: no product model gives false, a demo version gives true, then the
            // subsystem must exist and be licensed, and finally the form licence decides.
            var productModelContainer = ProductModelContainerFactory.TryGetCurrent(ctx);
            var productModelContain = productModelContainer.KDProduct;
            if (productModelContain == null)
            {
                Logger.Info("CY_CRM_IsHaveLicense1", $"{groupid}-{formid}-{systemId}-kdProduct is null");
                return false;
            }
            if (productModelContain.BOS.IsDemoVersion)
            {
                Logger.Info("CY_CRM_IsHaveLicense2", $"{groupid}-{formid}-{systemId}-DemoVersion");
                return true;
            }
            // Falls back to the CYLSYY subsystem when the module's own subsystem id is not found.
            var kdSub = productModelContain.FindSubSystemById(systemId) ?? productModelContain.FindSubSystemById(CYLSYY);
            if (kdSub == null)
            {
                Logger.Info("CY_CRM_IsHaveLicense3", $"{groupid}-{formid}-{systemId}-kdSub is null");
                return false;
            }
            if (!IsHaveSystemLicense(ctx, kdSub.SubSystemId))
            {
                Logger.Info("CY_CRM_IsHaveLicense4", kdSub.SubSystemId);
                return false;
            }
            if (IsHaveLicense(ctx, new LicenseVerifierArgs(groupid, formid)))
            {
                Logger.Info("CY_CRM_IsHaveLicense5", $"{groupid}-{formid}");
                return true;
            }
            return result;
        }

        /// <summary>
        /// 子系统的判断是否有某种子系统的注册权限
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        bool IsHaveLicense(Context ctx, LicenseVerifierArgs args)
        {
            bool isHave = false;
            try
            {
                // Any exception from the verifier is logged and counted as no licence.
                isHave = LicenseVerifier.IsHaveLicense(ctx, args);
            }
            catch (Exception ex)
            {
                Logger.Info("CY_CRM_IsHaveLicenseException", $"{args.FormId}-{args.ApplicationGroupId}-{ex.ToString()}");
            }
            return isHave;
        }

        /// <summary>
        /// 判断是否有系统注册
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="systemId"></param>
        /// <returns></returns>
        bool IsHaveSystemLicense(Context ctx, string systemId)
        {
            bool isHave = false;
            try
            {
                // Any exception from the verifier is logged and counted as no system licence.
                isHave = LicenseVerifier.IsHaveSystemLicense(ctx, systemId);
            }
            catch (Exception ex)
            {
                Logger.Info("CY_CRM_IsHaveSysLicenseException", $"{systemId}-{ex.ToString()}");
            }

            return isHave;
        }

        #endregion
    }






}
