/*
 * Declares a report client plug-in as an empty subclass of AbstractSysReportPlugIn. It adds no
 * fields and no overrides, so every report event is handled by the base class; behaviour only
 * changes here if overrides are added to the class body.
 */
using System.ComponentModel;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Newtonsoft.Json;
using BOS = Kingdee.BOS;
using DE = IxbeNo.DE;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("门店要货执行情况表客户端插件")]
    public class DE_ShopDemandStatusRpt : AbstractSysReportPlugIn
    {

    }
}
