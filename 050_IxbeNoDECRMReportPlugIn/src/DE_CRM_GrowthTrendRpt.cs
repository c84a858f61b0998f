using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    /// <summary>
    /// <para>Description: </para>
    /// <para>会员卡增长趋势分析客户端插件</para>
    /// </summary>
    [Description("会员卡增长趋势分析客户端插件")]
    public class DE_CRM_GrowthTrendRpt : AbstractSysReportPlugIn
    {
        #region Method

        #endregion
    }
}
