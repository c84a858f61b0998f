/*
 * Base for bill form plugins that, when the form or its parent form was opened under the
 * TOPCLASSID top class id, replace standard bill titles with central-kitchen names. Whether the
 * form belongs to that context is worked out once from the view's open parameters and then cached
 * in an int flag. OnInitialize and AfterBarItemClick look up the current form title in
 * dicBillTitle and set the form and inner titles, adding a status suffix to the form title. When a
 * subclass sets IsUsePreFormOpenMsgUpd, PreOpenForm rewrites the same terms inside a cancel
 * message before the form opens.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralKitchen.Common.Core;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
  [HotUpdate]
  public abstract class AbstractCKBillPlugin : AbstractCYBillPlugIn
  {
    public const string TOPCLASSID = "60349f61a516b1";

    /// <summary>
    /// Maps a standard title to its central-kitchen name. The map is used both to look up a title
    /// and as search-and-replace pairs for cancel messages.
    /// </summary>
    private Dictionary<string, string> dicBillTitle = new Dictionary<string, string>()
    {
      { "物料清单", "产品BOM" },
      { "部门", "车间" },
      { "设备", "加工设备" },
      { "工程数据参数", "加工数据参数" },
      { "员工", "车间员工" }
    };
    private Dictionary<string, string> dicCurrentBillTitle = new Dictionary<string, string>();
    private bool bFirst = true;
    /// <summary>
    /// A value of -1 means not yet worked out, 1 means true and 0 means false. _IsFluidLayout uses
    /// the same convention.
    /// </summary>
    private int _IsCentralKichen = -1;
    private int _IsFluidLayout = -1;

    public bool IsUsePreFormOpenMsgUpd { get; set; }

    public bool IsUseDoOperationMsgUpd { get; set; }

    public bool IsCentralKichen
    {
      get
      {
        if (this._IsCentralKichen == -1)
        {
          if (this.InCentralKichen<IBillView>(this.View))
            this._IsCentralKichen = 1;
          else
            this._IsCentralKichen = 0;
        }
        return this._IsCentralKichen == 1;
      }
    }

    /// <summary>
    /// Returns true when the form's own TopClassId, or its parent's, equals TOPCLASSID. T decides
    /// where the parameters come from: an IBillView uses the view and its ParentFormView, and
    /// PreOpenFormEventArgs uses the args and their ParentView.
    /// </summary>
    public bool InCentralKichen<T>(T obj)
    {
      DynamicFormOpenParameter openParameter = null;
      DynamicFormOpenParameter parentOpenParameter = null;
      if (typeof (IBillView) == typeof (T))
      {
        openParameter = (obj as IBillView).OpenParameter;
        if ((obj as IDynamicFormView).ParentFormView != null)
          parentOpenParameter = (obj as IDynamicFormView).ParentFormView.OpenParameter;
      }
      else if (typeof (PreOpenFormEventArgs) == typeof (T))
      {
        openParameter = (obj as PreOpenFormEventArgs).OpenParameter;
        if ((obj as PreOpenFormEventArgs).ParentView != null)
          parentOpenParameter = (obj as PreOpenFormEventArgs).ParentView.OpenParameter;
      }
      return openParameter.TopClassId == "60349f61a516b1" || parentOpenParameter != null && parentOpenParameter.TopClassId == "60349f61a516b1";
    }

    /// <summary>
    /// The result of the first call is kept for the plugin's lifetime, so later calls return it
    /// whatever formId they pass.
    /// </summary>
    public bool IsFluidLayout(string formId)
    {
      if (this._IsFluidLayout == -1)
      {
        if (Common.IsFluidLayout(this.Context, this.View, formId))
          this._IsFluidLayout = 1;
        else
          this._IsFluidLayout = 0;
      }
      return this._IsFluidLayout == 1;
    }

    public override void OnInitialize(InitializeEventArgs e)
    {
      base.OnInitialize(e);
      if (!this.IsCentralKichen)
        return;
      this.UpdBillTitle();
    }

    public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
    {
      base.AfterBarItemClick(e);
      if (!this.IsCentralKichen)
        return;
      this.UpdBillTitle();
    }

    /// <summary>
    /// Does nothing when the current title has no entry in the map. Otherwise it sets the title and
    /// records the pair only on the first hit, because a second Add of the same key would throw.
    /// </summary>
    private void UpdBillTitle()
    {
      string formTitle = this.View.GetFormTitle().ToString();
      string title = string.Empty;
      if (!this.dicBillTitle.TryGetValue(formTitle, out title))
        return;
      this.SetBillTitle(title);
      if (this.bFirst)
        this.dicCurrentBillTitle.Add(formTitle, title);
      this.bFirst = false;
    }

    /// <summary>
    /// Example: title 产品BOM with status EDIT gives the form title "产品BOM - 修改". Any status other
    /// than the three listed leaves the suffix empty, giving "产品BOM - ".
    /// </summary>
    private void SetBillTitle(string title)
    {
      string statusText = string.Empty;
      switch (this.View.OpenParameter.Status)
      {
        case OperationStatus.ADDNEW:
          statusText = "新增";
          break;
        case OperationStatus.EDIT:
          statusText = "修改";
          break;
        case OperationStatus.VIEW:
          statusText = "查看";
          break;
      }
      this.View.SetFormTitle(new LocaleValue(string.Format("{0} - {1}", title, statusText), this.Context.UserLocale.LCID));
      this.View.SetInnerTitle(new LocaleValue(title));
    }

    /// <summary>
    /// Does nothing when the named control is absent or is not a FieldEditor.
    /// </summary>
    public void ChangeControlTitle(string controlName, string newTitle)
    {
      if (!(this.View.GetControl<FieldEditor>(controlName) is FieldEditor control))
        return;
      control.SetTitle(newTitle);
    }

    protected void HideControl(string controlName)
    {
      Control control = this.View.GetControl(controlName);
      if (control == null)
        return;
      control.Visible = false;
    }

    public override void AfterDoOperation(AfterDoOperationEventArgs e)
    {
      base.AfterDoOperation(e);
    }

    public override void PreOpenForm(PreOpenFormEventArgs e)
    {
      base.PreOpenForm(e);
      // Skips the rewrite when the subclass has not opted in, the form is outside the
      // central-kitchen context, or there is no cancel message.
      if (!this.IsUsePreFormOpenMsgUpd || !this.InCentralKichen<PreOpenFormEventArgs>(e) || e.CancelMessage == null)
        return;
      string cancelMessage = e.CancelMessage;
      // Each pair replaces every occurrence of its key. For example, a message mentioning 部门 comes
      // out mentioning 车间.
      foreach (System.Collections.Generic.KeyValuePair<string, string> dic in this.dicBillTitle)
      {
        string key = dic.Key;
        string title = dic.Value;
        if (cancelMessage.Contains(key))
          cancelMessage = cancelMessage.Replace(key, title);
      }
      e.CancelMessage = cancelMessage;
    }
  }
}
