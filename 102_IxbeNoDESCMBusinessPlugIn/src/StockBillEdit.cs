/*
 * Declares a form plug-in with no members of its own, so all of its behaviour comes from
 * AbstractCYBillPlugIn.
 */
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.ServiceHelper;
using System.ComponentModel;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    [Description("门店库存管理表单插件")]
    public class StockBillEdit : AbstractCYBillPlugIn
    {
    }
}
