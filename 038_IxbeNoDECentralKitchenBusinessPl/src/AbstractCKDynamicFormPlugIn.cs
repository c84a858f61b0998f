/*
 * Provides the same central-kitchen detection and cancel-message rewriting as the bill plugin
 * base, but for dynamic forms. Membership is computed from the IDynamicFormView's open parameters,
 * or its parent's, and cached. When IsUsePreFormOpenMsgUpd is set, PreOpenForm replaces the single
 * mapped term in the cancel message. No titles are changed here.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
  public abstract class AbstractCKDynamicFormPlugIn : AbstractDynamicFormPlugIn
  {
    public const string TOPCLASSID = "60349f61a516b1";

    private Dictionary<string, string> dicBillTitle = new Dictionary<string, string>()
    {
      { "BOM修改日志查询", "产品BOM修改日志" }
    };
    /// <summary>
    /// Stays -1 until IsCentralKichen is first read and then holds 1 or 0, so the parameter check
    /// runs once per plugin instance.
    /// </summary>
    private int _IsCentralKichen = -1;

    public bool IsUsePreFormOpenMsgUpd { get; set; }

    public bool IsCentralKichen
    {
      get
      {
        if (this._IsCentralKichen == -1)
        {
          if (this.InCentralKichen<IDynamicFormView>(this.View))
            this._IsCentralKichen = 1;
          else
            this._IsCentralKichen = 0;
        }
        return this._IsCentralKichen == 1;
      }
    }

    /// <summary>
    /// Only IDynamicFormView and PreOpenFormEventArgs are recognised as T. The match is on the
    /// form's own TopClassId or, when a parent exists, the parent's.
    /// </summary>
    public bool InCentralKichen<T>(T obj)
    {
      DynamicFormOpenParameter openParameter = null;
      DynamicFormOpenParameter parentOpenParameter = null;
      if (typeof (IDynamicFormView) == typeof (T))
      {
        openParameter = (obj as IDynamicFormView).OpenParameter;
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

    public override void PreOpenForm(PreOpenFormEventArgs e)
    {
      base.PreOpenForm(e);
      if (!this.IsUsePreFormOpenMsgUpd || !this.InCentralKichen<PreOpenFormEventArgs>(e) || e.CancelMessage == null)
        return;
      string cancelMessage = e.CancelMessage;
      // Example: a cancel message containing BOM修改日志查询 has that text replaced by 产品BOM修改日志.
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
