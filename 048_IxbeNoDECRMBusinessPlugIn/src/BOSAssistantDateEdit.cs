/*
 * When a record is saved, submitted, approved or unforbidden from its edit form, this blocks the
 * action if the record is flagged as the system default for a SOURCE or ExternalSaleChanel
 * category and that category already has a default belonging to another record. BarItemClick
 * catches the toolbar keys and cancels with a message when IsInvalidForCheckDefaultRule returns
 * true. The check reads the default flag, the category reference FId and the stored default value
 * for that category.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.CRM;
using System;
using System.ComponentModel;
using System.Data;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("辅助资料表单插件")]
    public class BOSAssistantDateEdit : AbstractBillPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Keys are lower-cased, so the labels match regardless of the key's case.
            switch (e.BarItemKey.ToLower())
            {
                case "tbsplitapprove":
                case "tbapprove":
                case "tbunforbid":
                case "tbsubmit":
                case "tbsplitsubmit":
                case "tbsave":
                    {
                        if (IsInvalidForCheckDefaultRule())
                        {
                            this.View.ShowErrMessage("默认值只允许设置一个，当前辅助资料类别已存在其他默认值，请检查后再试。", "",
                                MessageBoxType.Advise);
                            e.Cancel = true;
                        }
                    }
                    break;
                default:
                    break;
            }
                base.BarItemClick(e);
        }

        private bool IsInvalidForCheckDefaultRule()
        {
            // An unflagged record can never break the single-default rule, so the remaining checks
            // run only for flagged records.
            if (Convert.ToBoolean(this.View.Model.GetValue("F_JALMEREN_SYSDEFAULTED")))
            {
                if (this.View.Model.GetValue("FId") != null)
                {
                    if (this.View.Model.GetValue("FId") is DynamicObject)
                    {
                        DynamicObject data = this.View.Model.GetValue("FId") as DynamicObject;
                        string typeStr = Convert.ToString(data["Id"]);
                        if (typeStr == AssistantDataHelper.GetAssistDateTypeStr(AssistDateType.ExternalSaleChanel)
                            || typeStr == AssistantDataHelper.GetAssistDateTypeStr(AssistDateType.SOURCE))
                        {
                            // An empty stored default means the category has no default yet, and
                            // the record is allowed.
                            string defaultsVal = AssistantDataHelper.GetDefaultValueOfAssistType(this.Context, AssistantDataHelper.GetTypeFromString(typeStr));

                            if (!string.IsNullOrEmpty(defaultsVal))
                            {
                                // When editing, the record is blocked only if the stored default
                                // is a different record. Editing the current default itself
                                // passes. A new record is always blocked once a default exists.
                                // Any other open status returns false.
                                return ((this.View.OpenParameter.Status == OperationStatus.EDIT
                                    && Convert.ToString(this.View.Model.GetPKValue()) != defaultsVal)
                                    || this.View.OpenParameter.Status == OperationStatus.ADDNEW);
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
