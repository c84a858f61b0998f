/*
 * Base for list plugins that rename list windows opened under the TOPCLASSID top class id, either
 * directly or through a parent form. On initialize, the current title is looked up in
 * dicListTitle. When it is found, the mapped name followed by 列表 becomes both the form title and
 * the inner title.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List.PlugIn;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
  public abstract class AbstractCKListPlugin : AbstractListPlugIn
  {
    public const string TOPCLASSID = "60349f61a516b1";

    private Dictionary<string, string> dicListTitle = new Dictionary<string, string>()
    {
      { "物料清单", "产品BOM" },
      { "部门", "车间" },
      { "设备", "加工设备" }
    };
    private Dictionary<string, string> dicCurrentBillTitle = new Dictionary<string, string>();
    private bool bFirst = true;
    /// <summary>
    /// Cached tri-state: -1 before the check, then 1 or 0 after the first read of IsCentralKichen.
    /// </summary>
    private int _IsCentralKichen = -1;

    public bool IsCentralKichen
    {
      get
      {
        if (this._IsCentralKichen == -1)
        {
          if (this.View.OpenParameter.TopClassId == "60349f61a516b1" || this.View.ParentFormView != null && this.View.ParentFormView.OpenParameter.TopClassId == "60349f61a516b1")
            this._IsCentralKichen = 1;
          else
            this._IsCentralKichen = 0;
        }
        return this._IsCentralKichen == 1;
      }
    }

    public override void OnInitialize(InitializeEventArgs e)
    {
      base.OnInitialize(e);
      if (!this.IsCentralKichen)
        return;
      this.UpdListTitle();
    }

    /// <summary>
    /// A title with no entry leaves the list unchanged. The pair is recorded only on the first
    /// match, so Add never meets a duplicate key.
    /// </summary>
    private void UpdListTitle()
    {
      string title = this.View.GetFormTitle().ToString();
      string name = string.Empty;
      if (!this.dicListTitle.TryGetValue(title, out name))
        return;
      this.SetListTitle(name);
      if (this.bFirst)
        this.dicCurrentBillTitle.Add(title, name);
      this.bFirst = false;
    }

    private void SetListTitle(string name)
    {
      // Example: the title 部门 maps to 车间 and becomes 车间列表.
      string title = string.Format("{0}列表", name);
      this.View.SetFormTitle(new LocaleValue(title, this.Context.UserLocale.LCID));
      this.View.SetInnerTitle(new LocaleValue(title, this.Context.UserLocale.LCID));
    }

    public override void AfterDoOperation(AfterDoOperationEventArgs e)
    {
      base.AfterDoOperation(e);
    }
  }
}
