/*
 * Sends a print or print-preview request for a set of bills to the client. BarCodePrintDoAction
 * pairs each id with the template at the same index in one non-merged PrintJob. It stores the job
 * list in the view's session under a fresh GUID key and passes that key to NoteTemplateOperation.
 * NoteTemplateOperation builds a JSON action with the page id, the key and the action name, and
 * adds it to the view. Both methods use dyView when it is given, otherwise dybillplugin.View.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.NotePrint;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    /// 条码打印操作
    /// </summary>
    public class BarCodePrintOperation
    {
        /// <summary>
        /// 打印标签本地化键值
        /// </summary>
        public const string strSetupInfo = "NotePrintSetup";

        private JSONArray _settingInfo;

        // 扫码打印 
        public void BarCodePrintDoAction(IDynamicFormView dyView, AbstractDynamicFormPlugIn dybillplugin, List<string> ids, List<string> tempids, string printType, string printAddress)
        {
            List<PrintJobItem> jobItems = new List<PrintJobItem>();
            // ids and tempids are read at the same index, so tempids needs at least as many
            // entries as ids. The third PrintJobItem argument is left null.
            for (int i = 0; i < ids.Count; i++)
            {
                string fid = ids[i];
                string ftemp = tempids[i];
                PrintJobItem jobItem = new PrintJobItem(fid, ftemp, null);

                jobItems.Add(jobItem);
            }
            PrintJob job = new PrintJob()
            {
                Id = Guid.NewGuid().ToString()
            };
            // The form id comes from whichever view is in use, so every item is printed as this
            // one form.
            if (dyView == null)
            {
                job.FormId = dybillplugin.View.BillBusinessInfo.GetForm().Id;
            }
            else
            {
                job.FormId = dyView.BillBusinessInfo.GetForm().Id;
            }
            job.PrintJobItems = jobItems;
            job.IsMergedPrint = false;

            List<PrintJob> printJobs = new List<PrintJob>() { job };

            //在bizSession中临时保存打印实体行数据
            string printJobItemKey = Guid.NewGuid().ToString();
            if (dyView == null)
            {
                // The job list is stored under the same key that goes to the client as printJobId.
                dybillplugin.View.Session[printJobItemKey] = printJobs;
            }
            else
            {
                dyView.Session[printJobItemKey] = printJobs;
            }

            // printAddress is passed as the printer argument; printBarName stays null on this
            // path.
            this.NoteTemplateOperation(dyView, dybillplugin, printJobItemKey, printType, printAddress);
        }


        /// <summary>
        /// printType picks the client action. "preview" or "PrintMergePreview" in any case map to
        /// "printPreview" and add printBarName. "print" or "PrintMerge" map to "print" and add a
        /// printerAddress, which is empty for a null or empty printer.
        /// </summary>
        public void NoteTemplateOperation(IDynamicFormView dyView, AbstractDynamicFormPlugIn dybillplugin, string printJobId, string printType, object printer = null, string printBarName = null)
        {
            JSONObject jo = new JSONObject();
            if (dyView == null)
            {
                jo.Put("pageID", dybillplugin.View.PageId);
            }
            else
            {
                jo.Put("pageID", dyView.PageId);
            }
            jo.Put("printJobId", printJobId);
            // The raw printType is also sent as "action", whichever branch is taken below.
            jo.Put("action", printType);

            string type = string.Empty;
            if (StringUtils.EqualsIgnoreCase(printType, "preview") || StringUtils.EqualsIgnoreCase(printType, "PrintMergePreview"))
            {
                type = "printPreview";
                jo.Put("printBarName", printBarName);
            }
            else if (StringUtils.EqualsIgnoreCase(printType, "print") || StringUtils.EqualsIgnoreCase(printType, "PrintMerge"))
            {
                type = "print";
                jo.Put("printerAddress",
                    ObjectUtils.IsNullOrEmpty(printer) ? string.Empty : Convert.ToString(printer));
            }
            // For any other printType, type stays empty and the action is still added with that
            // empty type.
            if (dyView == null)
            {
                dybillplugin.View.AddAction(type, jo);
            }
            else
            {
                dyView.AddAction(type, jo);
            }
        }
    }
}
