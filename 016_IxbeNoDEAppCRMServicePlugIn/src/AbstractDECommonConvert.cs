/*
 * Gives conversion plug-ins a helper that builds a model proxy for the target bill, bound to the
 * plug-in's context and the target business info. The proxy is already initialised when returned,
 * so callers can set its data object and add entry rows.
 */
using System.ComponentModel;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;

namespace IxbeNo.DE.App.CRM.ServicePlugIn
{
    /// <summary>
    /// 餐饮单据转换基类
    /// </summary>
    [Description("餐饮单据转换基类")]
    public class AbstractDECommonConvert : AbstractConvertPlugIn
    {
        /// <summary>
        /// 获取目标单据的模型代理
        /// </summary>
        /// <returns></returns>
        protected DynamicFormModelProxy GetModelProxy(CreateLinkEventArgs e)
        {
            DynamicFormModelProxy fmp = new DynamicFormModelProxy();
            FormServiceProvider provider = new FormServiceProvider();
            // Registered under IDefaultValueCalculator so the proxy can resolve a default-value
            // calculator from this provider.
            provider.Add(typeof(IDefaultValueCalculator), new Kingdee.BOS.App.Core.DefaultValueService.DefaultValueCalculator());
            fmp.SetContext(Context, e.TargetBusinessInfo, provider);
            fmp.BeginIniti();
            return fmp;
        }
    }
}
