// Stand-in for the host platform: which bill row to ask about: has it been pushed to a target bill?
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.BusinessFlow.ServiceArgs
{
    public class IsPushArgs
    {
        public IsPushArgs(BusinessInfo businessInfo, string entityKey, DynamicObject dataEntity)
        {
            BusinessInfo = businessInfo;
            EntityKey = entityKey;
            DataEntity = dataEntity;
        }

        public BusinessInfo BusinessInfo { get; set; }
        public string EntityKey { get; set; }
        public DynamicObject DataEntity { get; set; }
    }
}
