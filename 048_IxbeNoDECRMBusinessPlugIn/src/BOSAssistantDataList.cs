/*
 * Before Audit or Enable runs on the assistant-data list, this guards the rule that a SOURCE or
 * ExternalSaleChanel category has at most one system-default entry. It counts the selected rows
 * flagged F_JALMEREN_SysDefaulted. If more than one is flagged, the operation is cancelled. If
 * exactly one is flagged and a stored default already exists, the operation is cancelled unless
 * that flagged row is the stored default. Other operations and categories pass through unchanged.
 */
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.CRM;
using System;
using System.ComponentModel;
using System.Data;


namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("辅助资料列表插件")]
    public class BOSAssistantDataList : AbstractListPlugIn
    {
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            // The operation name is upper-cased so that the case labels match whatever case the
            // form uses.
            switch (e.Operation.FormOperation.Operation.ToUpper())//此处审核 启用可通用，但原表单此处写成 字段名： 0，此处改为 系统默认， 故采用 写死的代码
            {
                case "AUDIT":
                case "ENABLE":
                    { 
                        // Only the first selected row's category decides whether the check runs
                        // for the whole selection, so at least one row must be selected.
                        string typeStr = Convert.ToString(this.ListView.SelectedRowsInfo[0].DataRow["FId_Id"]);
                        //0 or 1 只有两种类别 可提出一个字段
                        if (typeStr == AssistantDataHelper.GetAssistDateTypeStr(AssistDateType.SOURCE)
                           || typeStr == AssistantDataHelper.GetAssistDateTypeStr(AssistDateType.ExternalSaleChanel))
                        {
                            int defaultDatas = 0;
                            foreach (var row in this.ListView.SelectedRowsInfo)
                            {
                                if (Convert.ToBoolean(row.DataRow["F_JALMEREN_SysDefaulted"]))
                                {
                                    defaultDatas += 1;
                                }
                            }
                            // For example, two flagged rows in one selection give defaultDatas =
                            // 2, and the operation is cancelled.
                            if (defaultDatas > 1)
                            {
                                this.View.ShowErrMessage("有两条记录均设置为系统默认，与只允许一个默认值不符，无法审核。", "",
                                    MessageBoxType.Advise);
                                e.Cancel = true;
                                // This break leaves the switch, so the stored-default comparison
                                // below is skipped.
                                break;
                            }
                            if (defaultDatas == 1)
                            {
                                var type = AssistantDataHelper.GetTypeFromString(Convert.ToString(this.ListView.SelectedRowsInfo[0].DataRow["FId_Id"]));
                                // The stored default for the category is compared with FEntryId,
                                // so the value is an entry id. An empty result means the category
                                // has no default yet, and the selection passes.
                                string defaultsVal = AssistantDataHelper.GetDefaultValueOfAssistType(this.Context,type  );
                                if (!string.IsNullOrEmpty(defaultsVal))
                                {
                                    foreach (var row in this.ListView.SelectedRowsInfo)
                                    {
                                        // A flagged row whose entry id equals the stored default
                                        // passes. A flagged row that is a different entry means a
                                        // second default, so the operation is cancelled.
                                        if (Convert.ToBoolean(row.DataRow["F_JALMEREN_SysDefaulted"]) == true
                                            && Convert.ToString(row.DataRow["FEntryId"]) != defaultsVal)
                                        {
                                            this.View.ShowErrMessage("系统已设置默认辅助资料，所选记录中有系统默认设置无法审核。", "",
                                                MessageBoxType.Advise);
                                            e.Cancel = true;
                                            // This break ends only the row loop, after the first
                                            // offending row, so one message is shown.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            // The base handler runs in every case, including after e.Cancel has been set.
            base.BeforeDoOperation(e);
        }
    }
}
