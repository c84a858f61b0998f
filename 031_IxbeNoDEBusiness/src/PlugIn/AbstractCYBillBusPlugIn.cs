using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using System.ComponentModel;

namespace IxbeNo.DE.Business.PlugIn
{
    /// <summary>
    /// 表单插件 公用业务插件 审核，反审核，删除，禁用，解禁，分发作业时，屏蔽选项
    /// </summary>
    [Description("表单插件屏蔽公用查询空服务公用插件")]
    public class AbstractCYBillBusPlugIn : IxbeNo.DE.Core.PlugIn.AbstractCYBillPlugIn { }


    /// <summary>
    /// 表单动态表单插件 公用业务插件 审核，反审核，删除，禁用，解禁，分发作业时，屏蔽选项
    /// </summary>
    [Description("动态表单插件屏蔽公用查询空服务公用插件")]
    public class AbstractCYDynamicFormBusPlugIn : IxbeNo.DE.Core.PlugIn.AbstractCYDynamicFormPlugIn
    {

    }
}
