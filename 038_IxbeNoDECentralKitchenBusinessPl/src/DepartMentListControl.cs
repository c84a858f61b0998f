/*
 * List plugin for the department base data. When the inherited IsCentralKichen flag is set, it
 * hides departments whose property is DP01_SYS and rewrites 部门 as 车间 in the messages returned by
 * operations. When the flag is not set, both events only run the base behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    /// <summary>
    /// 部门基础资料列表插件,部门档案界面加载在入很多工作包内，中央厨房重新指向车间部门基础资料
    /// </summary>
    public class DepartMentListControl : AbstractCKListPlugin
    {
        private const string SUBSYSTEMID = "6034a163a516b7";//子系统ID

        /// <summary>
        /// 列表界面过滤
        /// </summary>
        /// <param name="e"></param>
        public override void PrepareFilterParameter(Kingdee.BOS.Core.List.PlugIn.Args.FilterArgs e)
        {
            base.PrepareFilterParameter(e);
            if (IsCentralKichen)
            {
                // Adds "and" only after an existing filter, so an empty filter becomes "
                // FDeptProperty <> 'DP01_SYS'" and a filter "A" becomes "A and FDeptProperty <>
                // 'DP01_SYS'".
                if(!string.IsNullOrWhiteSpace(e.FilterString))
                {
                    e.FilterString += " and";
                }
                e.FilterString += " FDeptProperty <> 'DP01_SYS'";
            }
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            if (IsCentralKichen)
            {
                // An operation without a result has no messages to rewrite.
                if (e.OperationResult == null)
                {
                    return;
                }
                this.FixValidationErrors(e.OperationResult);//替换校验失败信息，提示语修改
            }
        }

        /// <summary>
        /// 修正校验失败的提示
        /// </summary>
        private void FixValidationErrors(OperationResult result)
        {
            List<ValidationErrorInfo> errorInfos = result.ValidationErrors;
            OperateResultCollection errorResults = result.OperateResult;
            //检测到部门,去掉已有的提示
            List<ValidationErrorInfo> removeErrors = new List<ValidationErrorInfo>();
            List<ValidationErrorInfo> adds = new List<ValidationErrorInfo>();
            // Each validation error mentioning 部门 is replaced by a new error with the word
            // changed. The new error carries an empty key, row 0, code "001", title 保存失败 and error
            // level, so the original row and field details are not kept.
            foreach (ValidationErrorInfo error in errorInfos)
            {
                if (error.Message.Contains("部门"))
                {
                    removeErrors.Add(error);
                    string message = error.Message.Replace("部门", "车间");
                    ValidationErrorInfo add = new ValidationErrorInfo("", base.View.PageId, 0, 0, "001", message, "保存失败", ErrorLevel.Error);
                    adds.Add(add);

                }
            }
            // Removal and addition happen after the loop because the list cannot be changed while
            // it is being enumerated.
            if (removeErrors != null && removeErrors.Count > 0)
            {
                errorInfos.RemoveAll(res => removeErrors.Contains(res));
            }
            if (adds != null && adds.Count > 0)
            {
                errorInfos.AddRange(adds);
            }
            //修正前台失败的提示
            foreach (OperateResult item in errorResults)
            {
                //检测到部门
                if (item.Message.Contains("部门"))
                {
                    // Front-end results are edited in place rather than replaced, so their other
                    // details stay as they were.
                    item.Message = item.Message.Replace("部门", "车间");
                }
            }
        }
    }
}
