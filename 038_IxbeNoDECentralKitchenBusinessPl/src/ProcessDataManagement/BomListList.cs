/*
 * The product BOM list plugin adds one step after data binding, which renames the tbBomTree
 * toolbar button.
 */
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.SqlBuilder;
using System.ComponentModel;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Util;


namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcessDataManagement
{
    [Description("产品BOM列表插件")]
    [Kingdee.BOS.Util.HotUpdate]
    public class BomListList : AbstractCKListPlugin
    {
        /// <summary>
        /// 数据绑定后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // The caption is set on every data bind, after the base list plugin's own binding has
            // run.
            View.GetMainBarItem("tbBomTree").Text = "组装产品BOM树";
        }
    }
}
