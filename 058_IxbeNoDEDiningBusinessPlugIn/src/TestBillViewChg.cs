/*
 * Opens the bill with a fixed layout. Before the form opens, it sets the layout id and replaces
 * the form metadata with the cached metadata for that layout, then calls the base handler.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("测试视图切换")]
    public class TestBillViewChg: AbstractBillPlugIn
    {
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            // The layout id and its metadata are set before base.PreOpenForm, so the base handler
            // already sees the replaced layout.
            e.OpenParameter.LayoutId = "6eaa870b-b990-42f4-8257-7b4d9f0de5fc";
            e.OpenParameter.FormMetaData = FormMetaDataCache.GetCachedFormMetaData(e.Context, e.OpenParameter.FormId, "6eaa870b-b990-42f4-8257-7b4d9f0de5fc");
            base.PreOpenForm(e);
        }

        /// <summary>
        /// Calls only the base handler and adds no behaviour.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }
    }
}
