// Stand-in for the host platform: the bill code rule service of one form: numbers as the business
// data service hands them out.
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.App.Core
{
    public class BillCodeRuleService
    {
        private readonly Context ctx;
        private readonly BusinessInfo info;

        public BillCodeRuleService(Context ctx, BusinessInfo info)
        {
            this.ctx = ctx;
            this.info = info;
        }

        public List<BillNoInfo> GetBillNo(DynamicObject[] dataObjects, Dictionary<string, object> options, string ruleId)
        {
            return new BusinessDataService().GetBillNo(ctx, info, dataObjects, options, ruleId);
        }
    }
}
