/*
 * Declares a list plug-in that derives from AbstractListPlugIn but overrides no events, so any
 * list it is attached to behaves exactly as the base class makes it behave.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.List.PlugIn;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    public class InStockList:AbstractListPlugIn
    {
    }
}
