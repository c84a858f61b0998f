/*
 * List plugin that, on the tbBatchSetting button, passes the selected print templates to a modal
 * JALMEREN_PTAllocate form. It builds a map from each selected row's primary key to its
 * FTEMPLATETYPE value and rejects the selection when two rows share a template type, so the dialog
 * receives at most one template per type.
 */
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;
using System.Linq;
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 门店打印模板目标列表插件
    /// </summary>
    [Description("门店打印模板列表插件")]
    public class PrintTemplateList : AbstractListPlugIn
    {
        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            switch (e.BarItemKey)
            {
                case "tbBatchSetting":
                    this.OpenSettingDialog();
                    break;
            }
        }

        /// <summary>
        /// 弹出打印模板设置工作台
        /// </summary>
        private void OpenSettingDialog()
        {
            if (!this.ListView.SelectedRowsInfo.Any())
            {
                this.View.ShowWarnningMessage("请选择打印模板");
                return;
            }
            var ptdict = new Dictionary<int, int>();
            var hs = new HashSet<int>();
            foreach (var row in this.ListView.SelectedRowsInfo)
            {
                var templtype = Convert.ToInt32(row.DataRow["FTEMPLATETYPE"].ToString());
                // HashSet.Add returns false for a type already seen; for example, two selected
                // rows of type 1 stop with a warning and no dialog opens.
                if (hs.Add(templtype))
                {
                    ptdict.Add(Convert.ToInt32(row.PrimaryKeyValue), templtype);
                }
                else
                {
                    this.View.ShowWarnningMessage("不允许重复勾选【模板类型】");
                    return;
                }
            }
            var showParam = new DynamicFormShowParameter();
            showParam.FormId = "JALMEREN_PTAllocate";
            showParam.OpenStyle.ShowType = ShowType.Modal;
            showParam.SyncCallBackAction = false;
            showParam.CustomComplexParams.Add("ptlist", ptdict);
            // The callback is empty, so the list is not refreshed when the dialog closes.
            this.View.ShowForm(showParam, result =>
            {
            });
        }
    }
}
