/*
 * The form plugin for the BOM modification log adds no event handling of its own. Its only step
 * switches on an option of the base plugin.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System.ComponentModel;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcessDataManagement
{
    [Description("产品BOM修改日志单据插件")]
    [Kingdee.BOS.Util.HotUpdate]
    public class ProdBomModifyLogEdit : AbstractCKDynamicFormPlugIn
    {
        public ProdBomModifyLogEdit()
        {
            // The option is set in the constructor, so it is in place before any form event
            // reaches the plugin.
            this.IsUsePreFormOpenMsgUpd = true;
        }
    }
}
