/*
 * Registers a process-report unaudit service plug-in that adds no members of its own, so all of
 * its behaviour comes from the inherited UnAudit plug-in.
 */
using Kingdee.BOS;
using Kingdee.BOS.Util;
using IxbeNo.MFG.SFC.App.ServicePlugIn.OptRpt;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    using global::System;
    using Kingdee.BOS.App;
    using Kingdee.BOS.Contracts;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using Kingdee.BOS.Core.Metadata.FieldElement;
    using Kingdee.BOS.Core.Metadata.EntityElement;
    using Kingdee.BOS.Core.Permission;
    using Kingdee.BOS.Core.SqlBuilder;
    using Kingdee.BOS.Log;
    using IxbeNo.MFG.SFC.App;

    /// <summary>
    /// The class body is empty, so every override and validation comes unchanged from the base
    /// UnAudit class.
    /// </summary>
    [Kingdee.BOS.Util.HotUpdate]
    [Description("工序汇报反审核服务插件")]
    public class ProceRptUnAudit : global::IxbeNo.MFG.SFC.App.ServicePlugIn.OptRpt.UnAudit
    {
    }
}
