/*
 * Department bill plugin that presents the department form as a workshop in the central-kitchen
 * context. On initialize it passes the title change to Common.SetBillTitle. After data binding it
 * retitles several controls, fixes FDeptProperty to a set value and selects a tab. After an
 * operation it swaps two known department validation errors for workshop-worded ones and rewrites
 * department wording in operation result messages.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
  [HotUpdate]
  public class DepartmentViewControl : AbstractCKBillPlugin
  {
    private const string SUBSYSTEMID = "6034a163a516b7";

    public override void AfterBindData(EventArgs e)
    {
      base.AfterBindData(e);
      if (!this.IsCentralKichen)
        return;
      this.View.GetControl("FGroup").SetCustomPropertyValue("Title", string.Format("车间分组"));
      this.View.GetControl("FDeptStockID").SetCustomPropertyValue("Title", string.Format("仓库"));
      this.View.UpdateView("FPanel");
      ((Control) this.View.GetControl("FDeptProperty")).SetEnabled("FDeptProperty", false);
      // FDeptProperty is disabled on the line above, so the value set here cannot be changed
      // through that field.
      this.View.Model.SetValue("FDeptProperty", "4866f13a3a3940b9b2fe47895a6e7cbe");
      this.View.UpdateView("FTab_PStock");
      this.View.GetControl("FTab_PStock").SetCustomPropertyValue("Title", string.Format("属性"));
      this.View.GetControl("FDeptProperty").SetCustomPropertyValue("Title", string.Format("属性"));
      this.View.GetControl<TabControl>("FTabMain").SelectedIndex = 2;
    }

    public override void OnInitialize(InitializeEventArgs e)
    {
      base.OnInitialize(e);
      if (!this.IsCentralKichen)
        return;
      Common.SetBillTitle(this.Context, this.View, "6034a163a516b7", "车间");
    }

    private bool isDEPARTEMNT()
    {
      return this.View.OpenParameter.SubSystemId == "6034a163a516b7" || this.View.ParentFormView != null && this.View.ParentFormView.OpenParameter.SubSystemId != null && this.View.ParentFormView.OpenParameter.SubSystemId == "6034a163a516b7";
    }

    public override void AfterDoOperation(AfterDoOperationEventArgs e)
    {
      base.AfterDoOperation(e);
      // With no result there is nothing to rewrite, and the rewrite itself runs only in the
      // central-kitchen context.
      if (e.OperationResult == null)
        return;
      if (this.IsCentralKichen)
      {
        List<ValidationErrorInfo> validationErrors = e.OperationResult.ValidationErrors;
        OperateResultCollection operateResult = e.OperationResult.OperateResult;
        // Matches are collected here and validationErrors is changed only after the loop, because
        // adding to or removing from a list while enumerating it would throw.
        List<ValidationErrorInfo> replacedErrors = new List<ValidationErrorInfo>();
        List<ValidationErrorInfo> workshopErrors = new List<ValidationErrorInfo>();
        foreach (ValidationErrorInfo errorInfo in validationErrors)
        {
          if (errorInfo.Message.Contains("该部门是出品部门，请录入部门仓"))
          {
            replacedErrors.Add(errorInfo);
            ValidationErrorInfo workshopError = new ValidationErrorInfo("", this.View.PageId, 0, 0, "001", "车间仓库不能为空，请录入", "保存失败", ErrorLevel.Error);
            workshopErrors.Add(workshopError);
          }
          else if (errorInfo.Message.Contains("的部门，单据状态为暂存、创建的数据才允许删除"))
          {
            replacedErrors.Add(errorInfo);
            string deptNumber = this.Model.GetValue("FNumber").ToString();
            // Example: when FNumber is CJ01, the new message reads 编码为“CJ01”的车间 followed by the
            // rest of the deletion rule.
            ValidationErrorInfo workshopError = new ValidationErrorInfo("", this.View.PageId, 1, 1, "001", "编码为“" + deptNumber + "”的车间，单据状态为暂存、创建的数据才允许删除！", "保存失败", ErrorLevel.Error);
            workshopErrors.Add(workshopError);
          }
        }
        if (replacedErrors != null && replacedErrors.Count > 0)
          validationErrors.RemoveAll(res => replacedErrors.Contains(res));
        if (workshopErrors != null && workshopErrors.Count > 0)
          validationErrors.AddRange(workshopErrors);
        // In every result message containing 的部门, every 部门 becomes 车间. For example, 编码为X的部门
        // becomes 编码为X的车间.
        foreach (OperateResult resultRow in operateResult)
        {
          if (resultRow.Message.Contains("的部门"))
            resultRow.Message = resultRow.Message.Replace("部门", "车间");
        }
      }
    }
  }
}
