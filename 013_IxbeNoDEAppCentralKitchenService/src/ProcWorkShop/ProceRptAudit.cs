/*
 * Declares the audit service plug-in for operation reports. It inherits Audit and adds no members
 * of its own, so auditing behaves as the base class defines.
 */
namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn.ProcWorkShop
{
    using System.ComponentModel;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.DynamicForm.PlugIn;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.Metadata.EntityElement;
    using Kingdee.BOS.Core.Validation;
    using Kingdee.BOS.Log;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Resource;
    using Kingdee.BOS.ServiceHelper;
    using Kingdee.BOS.Util;
    using IxbeNo.MFG.SFC.App.ServicePlugIn.OptRpt;

    [Description("工序汇报审核服务插件"), HotUpdate]
    public class ProceRptAudit : Audit
    {
    }
}
