/*
 * A list plug-in that, before each list query, asks IssueExt for a data-rule filter built from the
 * list's custom filter and appends it to the query when one comes back.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission.Objects;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System.ComponentModel;
using System.Web;
namespace IxbeNo.DE.Core.PlugIn
{
    /// <summary>
    /// 自定义列表插件--列表数据权限
    /// </summary>
    [Description("分发基础资料数据权限")]
    public class IssueDataRulePlugIn : AbstractListPlugIn
    {
        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);
            string preFilter = IssueExt.GetIssuePreFilter(this.View.Context, this.View.OpenParameter.FormId,e.CustomFilter);
            // An empty or blank result means no extra restriction, so the query is left as it is.
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(preFilter))
            {
                e.AppendQueryFilter( preFilter);
            }

        }

    }
}
