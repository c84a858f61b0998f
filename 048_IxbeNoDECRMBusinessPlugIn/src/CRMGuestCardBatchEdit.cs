/*
 * Form plug-in for a batch card-making rule. New data gets default organisations and an empty
 * prefix and suffix. Edits to the range fields rebuild a zero-padded code range into FNumber and
 * FName. On save, it rejects spaces in the prefix or suffix and refuses a second rule for one
 * fixed card type. The create button checks the range, duplicates and passwords, then has
 * BatchServiceHelper create guest cards tagged with a new batch GUID. The view button lists the
 * cards of the current batch. One shared BatchCode instance carries the field keys in and the
 * computed range out of TryGetCode.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// Plug-in whose batch and batchCode fields keep state between the form events, so the view
    /// button can find what the create button last produced.
    /// </summary>
    [Description("批量制卡动态表单插件")]
    public class CRMGuestCardBatchEdit : AbstractCYBillPlugIn
    {       
        StringBuilder allBatch = new StringBuilder();
        /// <summary>
        /// Batch GUID of the cards linked to this rule: read from FBatch in AfterBindData and
        /// replaced by Create after a successful run; tbview filters on it.
        /// </summary>
        string batch = string.Empty;
        /// <summary>
        /// Built once from BatchCode.Default; every TryGetCode call overwrites its Prefix,
        /// Appendix, CodeStart, CodeEnd or ErrorMessage.
        /// </summary>
        BatchCode batchCode = BatchCode.Default;

        /// <summary>
        /// Shown by both toolbar buttons when IsWechatCardType matches.
        /// </summary>
        private const string ERRORMESSAGE = "微信会员卡不支持手动生成。";

        //新增事件
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);

            // Creation and use organisation both start as the current organisation, before the
            // currency defaults are derived from FUseOrgId.
            this.View.Model.SetValue("FCreateOrgId", Context.CurrentOrganizationInfo.ID);
            this.View.Model.SetValue("FUseOrgId", Context.CurrentOrganizationInfo.ID);
            this.View.Model.SetValue("FPrefix", string.Empty);
            this.View.Model.SetValue("FAppendix", string.Empty);
            this.View.Model.SetValue("FPublisher", string.Empty);
            SetDefLocalCurrencyAndExchangeType();
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // Copies the stored password into the confirmation field so a loaded rule passes the
            // equality check in tbcreate without being retyped.
            this.Model.SetValue("FConfirmPassWord", this.Model.GetValue("FPassWord"));
            this.batch = this.View.Model.GetValue("FBatch") == null ? "" : this.View.Model.GetValue("FBatch").ToString();
        }

        //数据改变事件
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            // Keys are upper-cased before matching, so the case labels must stay upper-case.
            switch (e.Field.Key.ToUpper())
            {
                case "FORGID":
                    SetDefLocalCurrencyAndExchangeType();
                    break;
                case "FPREFIX":
                case "FAPPENDIX":
                case "FSTART":
                case "FEND":
                case "FVALUELEN":
                    // A range the check rejects leaves FNumber and FName unchanged, and its error
                    // message is only shown by tbcreate.
                    if(TryGetCode(batchCode, 2000))
                    {
                        this.Model.SetValue("FNumber", batchCode.CodeStart);
                        this.Model.SetValue("FName", batchCode.CodeStart);
                    }
                    break;
                default:
                    // Other fields need nothing beyond the base handling already done.
                    return;
            }
        }

        //保存事件
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            string fBillNo = null != this.View.Model.GetValue("FBillNo") ? this.View.Model.GetValue("FBillNo").ToString() : string.Empty;
            DynamicObject cardType = this.View.Model.GetValue("FCardTypeID") as DynamicObject;
            // A rule without a card type is silently cancelled.
            if (cardType == null)
            {
                e.Cancel = true;
                return;
            }
            string prefix = null != this.View.Model.GetValue("FPrefix") ? this.View.Model.GetValue("FPrefix").ToString() : string.Empty;
            string appenDix = null != this.View.Model.GetValue("FAppendix") ? this.View.Model.GetValue("FAppendix").ToString() : string.Empty;
            if(!string.IsNullOrEmpty(prefix) && ContainSpace(prefix))
            {
                e.Cancel = true;
                this.View.ShowNotificationMessage("前置字符不能含有空格！");
                return;
            }
            if (!string.IsNullOrEmpty(appenDix) && appenDix.Trim().Length > 0 && ContainSpace(appenDix))
            {
                e.Cancel = true;
                this.View.ShowNotificationMessage("后置字符不能含有空格！");
                return;
            }

            // For the fixed card type, a second saved rule is refused when IsCardTypeRuleExists
            // reports a count above zero.
            string cardTypeId = cardType["Id"].ToString();

            //微信会员卡制卡规则只允许有一条
            if ("577e7f58-0c9e-41ae-a3af-1849abd92be6" == cardTypeId && BatchServiceHelper.IsCardTypeRuleExists(base.Context, cardTypeId, fBillNo) > 0)
            {
                this.View.ShowErrMessage("微信会员卡类别只允许保存一个制卡规则，如要更改请使用修改功能！");
                e.Cancel = true;
                return;
            }

            // Reached only when every check passes; each cancelling branch returns before the base
            // handler runs.
            base.BeforeSave(e);
        }

        //保存后事件
        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);            
        }

        /// <summary>
        /// Runs only from tbcreate after validation, when the model already holds the encrypted
        /// password that CreateGuestCard receives through DataObject.
        /// </summary>
        private void Create()
        {
            // Each run gets a fresh GUID, so cards from earlier runs of the same rule keep their
            // old batch value.
            batch = Guid.NewGuid().ToString();
            int count = BatchServiceHelper.CreateGuestCard(this.Context, this.View.Model.DataObject, batch);
            
            //清除密码
            this.View.Model.SetValue("FPassWord", string.Empty);
            // Both password fields are cleared whether or not any card was created.
            this.View.Model.SetValue("FConfirmPassWord", string.Empty);
            
            // The returned count decides success. With zero cards, FBatch and the table row keep
            // their previous batch.
            if (count > 0)
            {
                this.View.Model.SetValue("FBatch", batch);
                // Writes the new batch straight to the rule row matched by bill number, beside
                // setting FBatch in the model.
                string sql = "update T_CRM_BATCHCREATERULE set FBatch=@FBatch where FBillNo=@FBillNo";
                object billNo = this.View.Model.GetValue("FBillNo");
                List<SqlParam> sqlParams = new List<SqlParam>
                {
                    new SqlParam("@FBatch", KDDbType.String, batch),
                    new SqlParam("@FBillNo", KDDbType.String, billNo == null ? string.Empty : billNo.ToString())
                };
                DBUtils.Execute(this.Context, sql, sqlParams);
                this.View.ShowMessage(ResManager.LoadKDString("生成成功!", "016108000000552"));
            }
            else
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("生成失败!", "016108000000553"));
            }
        }

        /// <summary>
        /// 菜单点击事件
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Keys are lower-cased, so the case labels must stay lower-case.
            string tbcode = e.BarItemKey.ToLower();
            switch (tbcode)
            {
                case "tbcreate":
                    if (IsWechatCardType())
                    {
                        this.View.ShowErrMessage(ERRORMESSAGE);
                        e.Cancel = true;
                        return;
                    }

                    //验证
                    if (TryGetCode(batchCode, 2000))
                    {
                        // Runs only after the range check passes. Any non-zero result cancels, and
                        // the message shows the CodeStart and CodeEnd computed just before.
                        int existed = BatchServiceHelper.CheckCardDump(base.Context, this.View.Model.DataObject);
                        if (existed != 0)
                        {
                            this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("已存在卡身编号(卡号）在{0}-{1}的会员卡，请调整开始值、截止值重新生成！", "016108000000566"),
                                batchCode.CodeStart, batchCode.CodeEnd));
                            e.Cancel = true;
                            return;
                        }
                    }
                    else
                    {
                        this.View.ShowErrMessage(batchCode.ErrorMessage);
                        e.Cancel = true;
                        return;
                    }

                    // Both values are trimmed before comparing, so passwords differing only in
                    // outer spaces count as equal; null becomes empty.
                    string pwd = (this.View.Model.GetValue("FPassWord") as String);
                    string confirmPwd = (this.View.Model.GetValue("FConfirmPassWord") as String);
                    pwd = string.IsNullOrEmpty(pwd) ? "" : pwd.Trim();
                    confirmPwd = string.IsNullOrEmpty(confirmPwd) ? "" : confirmPwd.Trim();
                    if (pwd != confirmPwd)
                    {
                        this.View.ShowErrMessage(ResManager.LoadKDString("两次输入的密码不一致，请重新输入！", "016108000000567"));
                        e.Cancel = true;
                        return;
                    }             
                    
                    var encodedPwd = this.CRMEncrypt(pwd);
                    // Here e.Cancel is always false, because every cancelling branch above has
                    // returned, so the encrypted value is written to both fields.
                    this.View.Model.SetValue("FPassWord", e.Cancel ? string.Empty : encodedPwd);
                    this.View.Model.SetValue("FConfirmPassWord", e.Cancel ? string.Empty : encodedPwd);
                    this.View.UpdateView("FPassWord");
                    this.View.UpdateView("FConfirmPassWord");

                    Create();
                   
                    break;
                case "tbview":
                    if (IsWechatCardType())
                    {
                        this.View.ShowErrMessage(ERRORMESSAGE);
                        e.Cancel = true;
                        return;
                    }

                    ListShowParameter listShowParameter = new ListShowParameter();
                    listShowParameter.FormId = "CRM_GuestCard";
                    listShowParameter.ParentPageId = this.View.PageId;
                    listShowParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                    // The batch is put straight into the filter text. Before any batch exists, the
                    // empty string is used.
                    listShowParameter.ListFilterParameter.Filter = string.Format("FBatch in ('{0}')", batch);
                    this.View.ShowForm(listShowParameter);
                    break;
            }
            // Also runs for other toolbar keys; buttons that fail validation return before
            // reaching it.
            base.BarItemClick(e);
        }

        private bool IsWechatCardType()
        {
            DynamicObject cardType = this.View.Model.GetValue("FCardTypeID") as DynamicObject;
            // True only when a card type is chosen and its Id equals the fixed value also checked
            // in BeforeSave.
            return cardType != null && "577e7f58-0c9e-41ae-a3af-1849abd92be6" == cardType["Id"].ToString();
        }

        private void SetDefLocalCurrencyAndExchangeType()
        {
            var orgId = this.View.Model.GetValue("FUseOrgId");
            // Called on new data and when FORGID changes. The shared helper fills the exchange
            // type and settlement currency from FUseOrgId.
            DECommon.SetDefLocalCurrencyAndExchangeType(this, "FUseOrgId", "FExchangeTypeId", "FSettleCurrId", null);
        }

        /// <summary>
        /// Reads the five fields named by batchCode's keys. It returns false with ErrorMessage set,
        /// or true with the padded range filled in.
        /// </summary>
        private bool TryGetCode(BatchCode batchCode, int count = 2000)
        {
            var prefix = this.View.Model.GetValue(batchCode.PrefixKey);
            var appendix = this.View.Model.GetValue(batchCode.AppendixKey);
            int valuelen = Convert.ToInt32(this.View.Model.GetValue(batchCode.ValueLenKey).ToString());
            string start = this.View.Model.GetValue(batchCode.StartKey).ToString();
            string end = this.View.Model.GetValue(batchCode.EndKey).ToString();
            // Both ends are parsed as Int32 even though cardCount is long, so start and end must fit in
            // int. Example: start 1, end 2000 gives 2000 cards, the largest batch allowed at the
            // default count.
            long cardCount = Convert.ToInt32(end) - Convert.ToInt32(start) + 1;
            // The count is compared first, so an oversized range reports the size error even if
            // end is also too long.
            if (cardCount > count)
            {
                batchCode.ErrorMessage = string.Format(ResManager.LoadKDString("单批次生成条目不得大于{0}条", "016108000000568"), count);
                return false;
            }
            // Counts characters of end as typed; the length of start is not compared.
            if (end.Count() > valuelen)
            {
                batchCode.ErrorMessage = ResManager.LoadKDString("截止值长度不应大于数值长度！", "016108000000569");
                return false;
            }
            batchCode.Prefix = prefix.ToString();
            batchCode.Appendix = appendix.ToString();
            // Example: prefix VIP, start 5, end 120, length 4 give CodeStart VIP0005 and CodeEnd
            // VIP0120; PadLeft never shortens a longer value.
            batchCode.CodeStart = string.Format("{0}{1}{2}", prefix, start.PadLeft(valuelen, '0'), appendix);
            batchCode.CodeEnd = string.Format("{0}{1}{2}", prefix, end.PadLeft(valuelen, '0'), appendix);
            return true;
        }

        /// <summary>
        /// Only the ordinary space character counts, so tabs or full-width spaces pass.
        /// </summary>
        private bool ContainSpace(string str)
        {
            bool isExist = false;
            str.IndexOf(" ");
            if (str.IndexOf(" ") >= 0)
            {
                isExist = true;
            }
            return isExist;
        }
    }

    /// <summary>
    /// Carries model field keys into TryGetCode and the computed range or error back out.
    /// </summary>
    public class BatchCode
    {
        public string PrefixKey { get; set; }
        public string AppendixKey { get; set; }
        public string ValueLenKey { get; set; }
        public string StartKey { get; set; }
        public string EndKey { get; set; }
        public string CodeStart { get; set; }
        public string CodeEnd { get; set; }
        public string Prefix { get; set; }
        public string Appendix { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Builds a new instance on every access, holding the plug-in's fixed field keys with no
        /// computed values.
        /// </summary>
        public static BatchCode Default
        {
            get
            {
                return new BatchCode { PrefixKey = "FPrefix", AppendixKey = "FAppendix", StartKey = "FStart", EndKey = "FEnd", ValueLenKey = "FValueLen" };
            }
        }
    }
}
