/*
 * Declares a report client plug-in derived from AbstractCYSysReportPlugIn. Its one override,
 * OnLoad, only forwards to the base implementation and adds nothing of its own. Loading, data
 * binding and every later report event therefore run entirely as the base class defines them.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.FIN.HS.Business.PlugIn;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using BOS = Kingdee.BOS;
using DE = IxbeNo.DE;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("采购价格监控表客户端插件")]
    public class TALNOVEL_PurPriceMonitorRpt : AbstractCYSysReportPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }



    }
}
